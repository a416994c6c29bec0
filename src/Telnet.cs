/*
 * Carries packets as raw bytes over a TCP stream. PacketWrite sends the bytes as given, and
 * PacketRead reads a three-byte header whose last byte is the data length, then that many bytes
 * plus two.
 */
using System.IO;
using System.Net.Sockets;

namespace MASTER
{
    /// <summary>
    /// Raw bytes over TCP to a serial device server at RemoteAddress, host:port.
    /// </summary>
    class Telnet : IConnection
    {
        private NetworkStream stream;
        private int readTimeout;

        public string RemoteAddress { get; set; }

        public void PacketWrite(byte[] mPacketBuf, int length)
        {
            this.stream.Write(mPacketBuf, 0, length);
        }

        public int PacketRead(byte[] sPacketBuf)
        {
            try
            {
                // TCP may deliver a packet in pieces, so each part loops until it is complete; a
                // length byte of 1 reads 3 more bytes and returns 6.
                ReadExactly(sPacketBuf, 0, 3);
                ReadExactly(sPacketBuf, 3, sPacketBuf[2] + 2);
            }
            catch (IOException)
            {
                // A NetworkStream read timeout throws IOException, as does a closed peer below, so
                // both return 0, which means no answer.
                return 0;
            }
            return sPacketBuf[2] + 5;
        }

        private void ReadExactly(byte[] buffer, int offset, int count)
        {
            for (int read; count > 0; offset += read, count -= read)
            {
                read = this.stream.Read(buffer, offset, count);
                if (read == 0)
                {
                    throw new IOException("The connection was closed.");
                }
            }
        }

        public void Open()
        {
            // The last colon splits host from port; with no colon Substring throws, and the form
            // reports Cannot open.
            int colon = RemoteAddress.LastIndexOf(':');
            this.stream = new TcpClient(RemoteAddress.Substring(0, colon), int.Parse(RemoteAddress.Substring(colon + 1))).GetStream();
            this.stream.ReadTimeout = readTimeout;
        }

        public void Close()
        {
            this.stream.Close();
        }

        public Telnet(int readTimeout)
        {
            this.readTimeout = readTimeout;
        }
    }
}
