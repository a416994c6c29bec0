/*
 * Computes a 16-bit CRC through a 256-entry lookup table that the constructor builds for each
 * instance. Checksumming shifts the running value right one byte per input byte and mixes in one
 * table entry.
 */
using System;


namespace MASTER
{
    class Crc16
    {
        const ushort polynomial = 0xA001;
        ushort[] table = new ushort[256];

        public ushort ComputeChecksum(byte[] bytes, int len)
        {
            ushort crc = 0;
            for (int i = 0; i < len; ++i)
            {
                // The low byte of the running CRC, xored with the input byte, picks the entry; a
                // len of zero returns 0.
                byte index = (byte)(crc ^ bytes[i]);
                crc = (ushort)((crc >> 8) ^ table[index]);
            }
            return crc;
        }

        public byte[] ComputeChecksumBytes(byte[] bytes, int len)
        {
            ushort crc = ComputeChecksum(bytes, len);
            return BitConverter.GetBytes(crc);
        }

        public Crc16()
        {
            ushort value;
            ushort temp;
            for (ushort i = 0; i < table.Length; ++i)
            {
                value = 0;
                temp = i;
                for (byte j = 0; j < 8; ++j)
                {
                    // For i = 1 this branch runs on all eight steps, giving table[1] = 0xC0C1.
                    if (((value ^ temp) & 0x0001) != 0)
                    {
                        value = (ushort)((value >> 1) ^ polynomial);
                    }
                    else
                    {
                        value >>= 1;
                    }
                    temp >>= 1;
                }
                table[i] = value;
            }
        }
    }
}
