/*
 * xUnit tests that pin the exact bytes RCW协议 builds and how it parses answers. They cover
 * reassembly of split frames, checksum rejection and the one-second timeout on partial data. xUnit
 * creates a new class instance for each test, so every test starts with an empty buffer and answer
 * list.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace PCtool_ELMEREX
{
    public class RCW协议测试
    {
        RCW协议 协议 = new RCW协议(0xca, 0xac);

        [Fact]
        public void 读取_命令码加0x1000_和校验()
        {
            // The second byte is the frame length, and the last is the low byte of the sum of all
            // the others: FE+06+01+03+10 = 0x118, which gives 0x18.
            Assert.Equal(new byte[] { 0xFE, 0x06, 0x01, 0x03, 0x10, 0x18 }, 协议.读取(1, 0x03));
            // The command field is not always cmd plus 0x1000: 0x2b becomes 00 20, and 0x3000
            // stays 00 30.
            Assert.Equal(new byte[] { 0xFE, 0x06, 0x02, 0x00, 0x20, 0x26 }, 协议.读取(2, 0x2b));
            Assert.Equal(new byte[] { 0xFE, 0x06, 0x01, 0x00, 0x30, 0x35 }, 协议.读取(1, 0x3000));
        }

        [Fact]
        public void 写入_多个数据()
        {
            byte[] 数据 = 协议.数据转数组(0x13, new List<int> { 1, -2, 0x0304 });
            // For 0x13 each value takes two bytes, so -2 becomes FE FF and 0x0304 becomes 04 03.
            Assert.Equal(new byte[] { 0xFE, 0x0C, 0x01, 0x13, 0x10, 0x01, 0x00, 0xFE, 0xFF, 0x04, 0x03, 0x33 }, 协议.写入(1, 0x13, 数据));
            Assert.Equal(new byte[] { 0x05, 0x00 }, 协议.数据转数组(0x13, new List<int> { 5 }));
        }

        [Fact]
        public void PPM命令()
        {
            // The data values 3 and 2 take one byte each, and 1000 takes two bytes, E8 03.
            Assert.Equal(new byte[] { 0xFE, 0x0A, 0x01, 0x02, 0x20, 0x03, 0x02, 0xE8, 0x03, 0x1B }, 协议.PPMcmd(0, 1, new List<int> { 3, 2, 1000 }));
        }

        [Fact]
        public void 复位命令_校验以帧头起始()
        {
            Assert.Equal(new byte[] { 0xCA, 0x01, 0x09, 0x01, 0xF1, 0xF2, 0xF3, 0xF4, 0x6B }, 协议.复位命令(0, 1));
        }

        [Fact]
        public void 固件升级()
        {
            Assert.Equal(new byte[] { 0xDC, 0x01, 0x0D, 0x78, 0x01, 0x00, 0x00, 0x00, 0xF1, 0xF2, 0xF3, 0xF4, 0xBE }, 协议.iap握手命令(0, 1));
            Assert.Equal(new byte[] { 0xDC, 0x01, 0x09, 0x78, 0x03, 0x00, 0x00, 0x00, 0xE2 }, 协议.iap跳转命令(0, 1));

            // The 300 bytes split into two 128-byte packets and one of 44 bytes; i % 251 keeps the
            // first and last bytes of each packet distinct.
            byte[] 文件 = new byte[300];
            for (int i = 0; i < 文件.Length; i++)
                文件[i] = (byte)(i % 251);
            int index = 0;
            int[] 包长 = { 128, 128, 44 };
            for (int k = 0; k < 3; k++)
            {
                int 起始 = index;
                // Packet number 0x0100+k appears with its low byte at 6 and its high byte at 7.
                // Byte 5 flags the last packet, the data starts at 8 and the checksum ends the
                // packet.
                byte[] 包 = 协议.iap发送文件内容(0, 1, 文件, ref index, 0x0100 + k);
                Assert.Equal(9 + 包长[k], 包.Length);
                Assert.Equal(包.Length, 包[2]);
                Assert.Equal(k == 2 ? 1 : 0, 包[5]);
                Assert.Equal(k, 包[6]);
                Assert.Equal(0x01, 包[7]);
                Assert.Equal(文件[起始], 包[8]);
                Assert.Equal(文件[起始 + 包长[k] - 1], 包[包.Length - 2]);
                Assert.Equal(起始 + 包长[k], index);
            }
        }

        [Fact]
        public void 应答_整帧与分两次接收()
        {
            byte[] 帧 = { 0xFE, 0x0A, 0x01, 0x03, 0x10, 0x78, 0x56, 0x34, 0x12, 0x30 };
            Assert.Equal(帧, 协议.数据接收(帧));
            // The first half returns null and is kept; the second half completes it, so two
            // answers accumulate.
            Assert.Null(协议.数据接收(new byte[] { 0xFE, 0x0A, 0x01, 0x03 }));
            Assert.Equal(帧, 协议.数据接收(new byte[] { 0x10, 0x78, 0x56, 0x34, 0x12, 0x30 }));

            Assert.Equal(2, 协议.ACKlist.Count);
            foreach (应答包 包 in 协议.ACKlist)
            {
                Assert.False(包.fault);
                Assert.Equal(1, 包.ID);
                Assert.Equal(0x03, 包.CMD);
                Assert.Equal(new List<int> { 0x12345678 }, 包.数据);
            }
        }

        [Fact]
        public void 应答_校验错误与超时丢弃()
        {
            // The last byte, 0x31, is one off the valid 0x30, so the frame yields no answer.
            协议.数据接收(new byte[] { 0xFE, 0x0A, 0x01, 0x03, 0x10, 0x78, 0x56, 0x34, 0x12, 0x31 });
            Assert.Empty(协议.ACKlist);

            //半帧超过1秒后丢弃，下一帧重新解析
            协议.数据接收(new byte[] { 0xFE, 0x0A, 0x01 });
            // 1100 ms leaves a 100 ms margin over the timeout.
            Thread.Sleep(1100);
            协议.数据接收(new byte[] { 0xFE, 0x0A, 0x01, 0x03, 0x10, 0x78, 0x56, 0x34, 0x12, 0x30 });
            Assert.Single(协议.ACKlist);
        }

        [Fact]
        public void 应答_各命令解析()
        {
            协议.数据接收(new byte[] { 0xFE, 0x07, 0x01, 0x83, 0x10, 0x03, 0x9C });
            // Uptime answer: FC CE 38 00 is 3723004 ms, shown as 1h2m3.004s.
            协议.数据接收(new byte[] { 0xFE, 0x0A, 0x01, 0x06, 0x10, 0xFC, 0xCE, 0x38, 0x00, 0x21 });
            协议.数据接收(new byte[] { 0xFE, 0x0A, 0x01, 0x07, 0x10, 0x56, 0x32, 0x2E, 0x30, 0x06 });
            // The values use mixed widths: 64 and 01 as single bytes, FE FF as signed -2, and 10
            // 27 00 00 as 10000.
            协议.数据接收(new byte[] { 0xFE, 0x0E, 0x01, 0x02, 0x20, 0x64, 0x01, 0xFE, 0xFF, 0x10, 0x27, 0x00, 0x00, 0xC8 });
            协议.数据接收(new byte[] { 0xAC, 0x01, 0x09, 0x78, 0x02, 0x00, 0x05, 0x00, 0x3C });
            // The two extra bytes 34 12 give the fourth value, 0x1234.
            协议.数据接收(new byte[] { 0xAC, 0x01, 0x0B, 0x78, 0x02, 0x00, 0x05, 0x00, 0x34, 0x12, 0x78 });
            Assert.Equal(6, 协议.ACKlist.Count);

            应答包 异常 = 协议.ACKlist[0];
            Assert.True(异常.fault);
            Assert.Equal(0x83, 异常.CMD);
            Assert.Equal("命令参数异常", 异常.info);

            Assert.Equal("1h2m3.004s", 协议.ACKlist[1].info);
            Assert.Equal("V2.0", 协议.ACKlist[2].info);

            应答包 PPM = 协议.ACKlist[3];
            Assert.Equal(0x2d, PPM.CMD);
            Assert.False(PPM.fault);
            Assert.Equal(new List<int> { 0x64, 1, -2, 10000 }, PPM.数据);

            应答包 升级 = 协议.ACKlist[4];
            Assert.Equal(0x78, 升级.CMD);
            Assert.Equal(new List<int> { 2, 0, 5, 0 }, 升级.数据);
            Assert.Equal(new List<int> { 2, 0, 5, 0x1234 }, 协议.ACKlist[5].数据);
        }
    }
}
