/*
 * Builds an outgoing frame in place, with each setter writing straight into a fixed buffer slot.
 * The layout is a zero byte, address, command, data length, the data, then the CRC high byte and
 * low byte, so a frame is Length + 6 bytes.
 */
using System;

namespace MASTER
{
    class MasterPacket
    {
        /// <summary>
        /// 261 bytes fit the largest frame: 255 data bytes plus six framing bytes.
        /// </summary>
        private byte[] buffer;
        private byte address;
        private CommandList command;
        private byte length;
        private byte[] data;
        private ushort crc;

        public byte[] Buffer
        {
            get { return buffer; }
            private set { buffer = value; }
        }

        public byte Address
        {
            get { return address; }
            set 
            { 
                address = value;
                buffer[1] = address;
            }
        }

        public CommandList Command
        {
            get { return command; }
            set
            {
                command = value;
                buffer[2] = (byte)command;
            }
        }

        public byte Length
        {
            get { return length; }
            private set 
            { 
                length = value;
                buffer[3] = this.length;
            }
        }

        public byte[] Data
        {
            set
            {
                // For data {1} at address 5 with SetLED, the frame starts 00 05 80 01 01 and then
                // takes the two CRC bytes.
                data = value;
                this.Length = (byte)data.Length;
                Array.Copy(this.data, 0, this.buffer, 4, this.length);
            }
        }

        public ushort CRC
        {
            get { return crc; }
            // Data must be set before CRC, since the CRC slots sit right after the data and move
            // with Length.
            set 
            {
                this.crc = value;
                this.buffer[this.length + 4] = (byte)(this.crc >> 8);
                this.buffer[this.length + 5] = (byte)this.crc;
            }
        }

        public MasterPacket()
        {
            this.buffer = new byte[261];
            this.buffer[0] = 0;
        }
    }
}
