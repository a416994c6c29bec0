/*
 * Common packet read and write operations over a link that can be opened and closed.
 */
namespace MASTER
{
    interface IConnection
    {
        string RemoteAddress { get; set; }
        void PacketWrite(byte[] mPacketBuf, int length);
        int PacketRead(byte[] sPacketBuf);
        void Close();
        void Open();
    }
}
