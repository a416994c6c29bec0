/*
 * Carries packets over a serial port supplied by the caller. Reading fills a SlavePacket byte by
 * byte in frame order, and PacketRead copies it into a flat buffer; a read timeout yields 0
 * instead of an exception.
 */
using System;
using System.IO.Ports;

namespace MASTER
{
    class RS485 : IConnection
    {
        private SerialPort port;

        public string RemoteAddress
        {
            get { return port.PortName; }
            set { port.PortName = value; }
        }

        public void PacketWrite(byte[] mPacketBuf, int length)
        {
            this.port.Write(mPacketBuf, 0, length);
        }

        public int PacketRead(byte[] sPacketBuf)
        {
            SlavePacket sPacket;
            try
            {
                sPacket = SerialPacketRead();
            }
            catch (TimeoutException)
            {
                // ReadByte throws TimeoutException once the port's read timeout passes, so 0 means
                // no packet arrived.
                return 0;
            }
            // Copies address, alarm, length and data, then appends the CRC high byte first; with
            // Length 2 it copies 5 bytes, puts the CRC at 5 and 6, and returns 7.
            int length = sPacket.Length + 3;
            Array.Copy(sPacket.Buffer, sPacketBuf, length);
            sPacketBuf[length] = (byte)(sPacket.CRC >> 8);
            sPacketBuf[length + 1] = (byte)sPacket.CRC;
            return length + 2;
        }

        public void Open()
        {
            this.port.Open();
        }

        public void Close()
        {
            this.port.Close();
        }

        public void SerialPacketSend(MasterPacket mPacket)
        {
            // Sends only the filled part of the frame: six framing bytes plus the data.
            this.port.Write(mPacket.Buffer, 0, mPacket.Length + 6);
        }

        public SlavePacket SerialPacketRead()
        {
            SlavePacket sPacket = new SlavePacket();

            ushort rxCrc = 0;

            sPacket.Address = (byte)port.ReadByte();
            sPacket.Alarm = (byte)port.ReadByte();
            // Setting Length allocates Data, so it must come before the loop that fills it.
            sPacket.Length = (byte)port.ReadByte();

            for (int i = 0; i < sPacket.Length; i++)
            {
                sPacket.Buffer[i + 3] = (byte)this.port.ReadByte();
                sPacket.Data[i] = sPacket.Buffer[i + 3];
            }

            rxCrc = (ushort)(this.port.ReadByte() << 8);
            rxCrc = (ushort)(rxCrc | this.port.ReadByte());
            sPacket.CRC = rxCrc;

            return sPacket;
        }

        public RS485(SerialPort sPort)
        {
            this.port = sPort;
        }
    }
}
