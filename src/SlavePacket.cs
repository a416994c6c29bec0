/*
 * Holds an incoming reply both as a raw buffer and as parsed fields. The address, alarm and length
 * setters also write buffer slots 0 to 2, while SetProperties goes the other way and parses a
 * complete buffer into the fields. The CRC setter writes no buffer slot.
 */
using System;

namespace MASTER
{
    class SlavePacket
    {
        private byte[] buffer;
        private byte address;
        private byte alarm;
        private byte length;
        private byte[] data;
        private ushort crc;

        public byte[] Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }

        public byte Address
        {
            get { return address; }
            set 
            { 
                address = value;
                Buffer[0] = address;
            }
        }

        public byte Alarm
        {
            get { return alarm; }
            set
            {
                alarm = value;
                this.Buffer[1] = alarm;
            }
        }

        public byte Length
        {
            get { return length; }
            set
            {
                length = value;
                this.Buffer[2] = length;
                // Assigning Length replaces Data with a zeroed array, so any data set earlier is
                // dropped.
                this.data = new byte[length];
            }
        }

        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }

        public ushort CRC
        {
            get { return crc; }
            set { crc = value; }
        }

        public SlavePacket()
        {
            this.Buffer = new byte[261];
        }

        public void SetProperties()
        {
            this.address = Buffer[0];
            this.alarm = Buffer[1];
            this.length = Buffer[2];

            this.data = new byte[this.length];
            Array.Copy(this.Buffer, 3, this.data, 0, this.length);
            
            // The CRC follows the data, high byte first; with length 2 it is read from slots 5 and
            // 6.
            this.crc = Buffer[this.length + 3];
            this.crc = (ushort)(this.CRC << 8 | Buffer[this.length + 4]);
        }
    }
}
