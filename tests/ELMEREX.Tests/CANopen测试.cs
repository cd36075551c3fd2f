/*
 * Checks that SDOsend builds an eight-byte frame with ID 0x600 plus the node: 0x23, the index, the
 * subindex, then the value, low bytes first.
 */
using System.Collections.Generic;
using Xunit;

namespace PCtool_ELMEREX
{
    public class CANopen测试
    {
        [Fact]
        public void SDO下载()
        {
            CANopen 帧 = new CANopen();
            帧.SDOsend(5, 0x6040, 0x02, 0x1234000F);
            Assert.Equal(0x605, 帧.ID);
            Assert.Equal(8, 帧.len);
            Assert.Equal(new List<byte> { 0x23, 0x40, 0x60, 0x02, 0x0F, 0x00, 0x34, 0x12 }, 帧.bytes);

            // Node 200 gives 0x600, not 0x6C8.
            帧.SDOsend(200, 0x6040, 0, 0);
            Assert.Equal(0x600, 帧.ID);
        }
    }
}
