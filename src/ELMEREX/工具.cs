/*
 * Small helpers for the current Unix time in milliseconds and for little-endian byte packing,
 * where the lowest byte sits at the lowest index. Writers take a byte count, and readers take an
 * offset into any byte list.
 */
using System;
using System.Collections.Generic;

namespace PCtool_ELMEREX
{
    public static class 工具
    {
        //当前时间，毫秒
        public static long 毫秒数()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        //小端：低字节在前
        public static byte[] DataToBytes_小端(long data, int len)
        {
            byte[] re = new byte[len];
            // For example, data 0x0304 with len 2 gives {0x04, 0x03}, and any higher bytes past
            // len are dropped.
            for (int i = 0; i < len; i++)
                re[i] = (byte)(data >> (8 * i));
            return re;
        }

        public static void DataAddToBytes_小端(long data, int len, List<byte> bytes, int offset)
        {
            // This overwrites existing entries, so the list must already reach offset+len; nothing
            // is appended.
            for (int i = 0; i < len; i++)
                bytes[offset + i] = (byte)(data >> (8 * i));
        }

        public static int BytesToInt32_小端(IList<byte> bytes, int offset)
        {
            return bytes[offset] | (bytes[offset + 1] << 8) | (bytes[offset + 2] << 16) | (bytes[offset + 3] << 24);
        }

        public static Int16 BytesToInt16_小端(IList<byte> bytes, int offset)
        {
            return (Int16)(bytes[offset] | (bytes[offset + 1] << 8));
        }

        public static UInt16 BytesToUInt16_小端(IList<byte> bytes, int offset)
        {
            return (UInt16)(bytes[offset] | (bytes[offset + 1] << 8));
        }
    }
}
