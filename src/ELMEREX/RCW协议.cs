/*
 * Builds request frames for a device protocol and reassembles its replies from arbitrary byte
 * chunks. Replies start with 0xFE (length in byte 1, 16-bit command, plain byte-sum checksum) or
 * 0xAC (id in byte 1, length in byte 2, one-byte command, running-sum checksum). 数据接收 keeps its
 * partial frame in private fields across calls, so one instance must see chunks in arrival order.
 * Each frame whose check passes is decoded by 数据解析 into an 应答包 appended to ACKlist. 写入 and PPMcmd
 * build 0xFE frames, while the reset frame and the 0xDC firmware-update frames use 校验计算.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PCtool_ELMEREX
{
    public class RCW协议
    {
        /// <summary>
        /// Seeds for both running sums in 校验计算 for any header other than 0xDC; 发送帧头 is also the
        /// first byte of the reset frame.
        /// </summary>
        private byte 发送帧头 = 0;
        private byte 应答帧头 = 0;
        /// <summary>
        /// 数据解析 appends each decoded reply here; nothing in this class removes entries.
        /// </summary>
        public List<应答包> ACKlist = new List<应答包>();
        public RCW协议(byte d1, byte d2)
        {
            发送帧头 = d1;
            应答帧头 = d2;
        }
        /// <summary>
        /// Feeds one chunk of received bytes into the frame state machine. Returns the last frame
        /// completed in this chunk, header through checksum, whether or not its checksum matched.
        /// Returns null when no frame completed, when the chunk is empty, or as soon as a byte is
        /// rejected, even if an earlier frame in the same chunk completed.
        /// </summary>
        public byte[] 数据接收(byte[] datas)
        {

            byte[] buf = null;
            //检查是否超时，超时重新解析
            if (接收数据时间 != 0)
            {
                // A partial frame whose last byte came more than 1000 ticks of 工具.毫秒数() ago is
                // dropped, so a stale fragment is never joined to a new frame; 接收数据时间 is 0 while
                // no frame is in progress.
                long time = 工具.毫秒数() - 接收数据时间;
                if (time > 1000)
                {
                    接收数据.Clear();
                    当前接收数据个数 = 0;
                    接收数据时间 = 0;
                }
            }
            if (datas.Length < 1)
                return null;

            // 当前接收数据个数 is the position of the current byte within the frame. The branches check
            // byte 0 (header), byte 1, byte 2 and the checksum position; all other bytes are just
            // stored.
            for (int i = 0; i < datas.Length; i++)
            {
                if (当前接收数据个数 == 0)
                {

                    // Only 0xAC and 0xFE start a frame; any other byte here discards the rest of
                    // the chunk, not just this byte.
                    if ((datas[i] & 0xff) != 0xac && (datas[i] & 0xff) != 0xFE)
                    {
                        //不是标准协议直接丢弃
                        return null;
                    }
                    R_Frame_Header = datas[i];
                    接收数据.Clear();
                    校验位index = 0;
                }
                else if (当前接收数据个数 == 1)
                {
                    // In an 0xAC frame byte 1 is the id and must be at most 250; in an 0xFE frame
                    // byte 1 is the total frame length including the checksum.
                    if (R_Frame_Header == 0xac)
                    {
                        if (datas[i] > 250)
                        {
                            接收数据.Clear();
                            当前接收数据个数 = 0;
                            return null;
                        }
                    }
                    else if (R_Frame_Header == 0xFE)
                    {
                        if (datas[i] < 5)
                        {
                            接收数据.Clear();
                            当前接收数据个数 = 0;
                            return null;
                        }
                        // The checksum is the last byte, e.g. length 6 puts it at position 5. The
                        // minimum of 5 keeps that position past byte 2, so the branches above
                        // never shadow it.
                        校验位index = datas[i] - 1;
                    }
                }
                else if (当前接收数据个数 == 2)
                {
                    if (R_Frame_Header == 0xac)
                    {
                        if (datas[i] < 5)
                        {
                            接收数据.Clear();
                            当前接收数据个数 = 0;
                            return null;
                        }
                        // 0xAC frames carry the total length in byte 2 instead, with the same
                        // meaning and minimum.
                        校验位index = datas[i] - 1;
                    }
                    else if (R_Frame_Header == 0xFE)
                    {

                    }

                }
                else if (当前接收数据个数 == 校验位index)
                {
                    // At the checksum position 接收数据 holds every frame byte except the checksum,
                    // which is what both sums and 数据解析 see.
                    byte datacheck = 0;
                    byte datacheck2 = 0;
                    if (R_Frame_Header == 0xac)
                    {
                        // datacheck is the running byte sum, and datacheck2 sums those running
                        // sums and then adds the final sum once more. For frame bytes a, b, c it
                        // is 4a+3b+2c modulo 256, the same value 校验计算 gives with zero seeds.
                        foreach (byte v in 接收数据)
                        {
                            datacheck += v;
                            datacheck2 += datacheck;
                        }
                        datacheck2 += datacheck;
                        // A checksum byte of 0xCC is accepted in place of the computed value.
                        if (datas[i] == datacheck2 || datas[i] == 0xcc)
                        {
                            //此次解析数据
                            数据解析(接收数据);
                        }
                    }
                    else if (R_Frame_Header == 0xFE)
                    {
                        // 0xFE frames use a plain 8-bit sum of all bytes before the checksum, as
                        // 写入 does; e.g. FE 06 01 10 10 sums to 0x125, so the checksum byte must be
                        // 0x25.
                        byte datacheck_ELMEREX = 0;
                        for (int j = 0; j < 接收数据.Count - 1; j++)
                        {
                            datacheck_ELMEREX += 接收数据[j];
                        }
                        datacheck_ELMEREX += 接收数据[接收数据.Count - 1];
                        if (datacheck_ELMEREX == datas[i])
                        {
                            //此次解析数据
                            数据解析(接收数据);

                            buf = 接收数据.ToArray();
                        }
                        else
                        {
                            //应答数据校验失败
                            Console.WriteLine("校验失败，丢弃数据");
                            buf = 接收数据.ToArray();

                            byte[] buf2 = new byte[4] { 0xff, 0xff, 0xff, 0xff };
                            buf = buf.Concat(buf2).ToArray();
                        }
                    }
                    // The checksum byte is appended only after parsing, so the returned array is
                    // the whole frame; the state is then reset to wait for a header.
                    接收数据.Add(datas[i]);
                    buf = 接收数据.ToArray();
                    接收数据.Clear();
                    当前接收数据个数 = 0;
                    接收数据时间 = 0;
                    continue;
                }
                // Every stored byte refreshes the timestamp used by the stale-frame check.
                接收数据.Add(datas[i]);
                当前接收数据个数++;
                接收数据时间 = 工具.毫秒数();
            }
            return buf;
        }

        /// <summary>
        /// Parser state kept between calls: header of the frame in progress, time of its last byte,
        /// bytes received so far, checksum position and the stored bytes.
        /// </summary>
        private byte R_Frame_Header = 0;
        private long 接收数据时间 = 0;
        private int 当前接收数据个数 = 0;
        private int 校验位index = 0;
        private List<byte> 接收数据 = new List<byte>();


        /// <summary>
        /// Decodes one checked frame, without its checksum byte, into an 应答包 and appends it to
        /// ACKlist. Some unknown or malformed replies return early and are not appended.
        /// </summary>
        private void 数据解析(List<byte> 帧数据)
        {
            应答包 acklist = new 应答包();
            acklist.TYPE = 帧数据[0];

            byte len = 0;
            int 数据长度 = 0;

            if (acklist.TYPE == 0xFE)
            {
                // For 0xFE, len is the payload length: total length minus header, length, id, two
                // command bytes and checksum. The command is read low byte first, so 10 10 gives
                // 0x1010.
                len = (byte)(帧数据[1] - 6);

                acklist.ID = 帧数据[2];
                acklist.CMD = ((帧数据[4]) << 8) | 帧数据[3];
            }
            else if (acklist.TYPE == 0xac)
            {
                // For 0xAC, 数据长度 is total length minus five while len holds the whole length byte;
                // 数据长度 stays 0 for 0xFE frames.
                数据长度 = 帧数据[2] - 5;
                acklist.TYPE = (byte)(帧数据[0] & 0xff);
                acklist.ID = 帧数据[1];
                len = 帧数据[2];
                acklist.CMD = (帧数据[3]);
            }
            acklist.数据.Clear();

            if (acklist.TYPE == 0xFE)
            {
                // Reverses the mapping in 写入. 0x2000–0x2002 become 0x2b–0x2d, and 0x3000 and
                // 0x3001 stay. Any other code keeps its low byte, e.g. 0x1010 becomes 0x10 and
                // 0x1090 becomes 0x90.
                if (acklist.CMD == 0x2000)
                    acklist.CMD = 0x2b;
                else if (acklist.CMD == 0x2001)
                    acklist.CMD = 0x2c;
                else if (acklist.CMD == 0x2002)
                    acklist.CMD = 0x2d;
                else if (acklist.CMD == 0x3000 || acklist.CMD == 0x3001)
                {

                }
                else
                    acklist.CMD = (byte)(acklist.CMD & 0xff);

                // Bit 0x80 marks an error reply. Its code in the first payload byte is kept in 数据
                // and translated into info, and decoding stops there.
                if ((acklist.CMD & 0x80) == 0x80)
                {
                    //异常响应
                    acklist.fault = true;

                    acklist.数据.Add(帧数据[5]);

                    if (帧数据[5] == 0x01)
                        acklist.info = "不支持的命令操作";
                    else if (帧数据[5] == 0x03)
                        acklist.info = "命令参数异常";
                    else if (帧数据[5] == 0x04)
                        acklist.info = "设备故障";
                    else if (帧数据[5] == 0x05)
                        acklist.info = "扭矩未打开";
                    else
                        acklist.info = "未定义的异常";

                    ACKlist.Add(acklist);
                    return;
                }

                // bytes receives the raw payload, which the 0x2d case decodes further.
                for (int k = 5; k < 帧数据.Count; k++)
                    acklist.bytes.Add(帧数据[k]);
            }
            else if (acklist.TYPE == 0xac)
            {
                if ((acklist.CMD & 0x80) == 0x80)
                {
                    //异常响应
                    acklist.fault = true;

                    acklist.数据.Add(帧数据[4]);

                    if (帧数据[4] == 0x01)
                        acklist.info = "不支持的命令操作";
                    else if (帧数据[4] == 0x03)
                        acklist.info = "命令参数异常";
                    else if (帧数据[4] == 0x04)
                        acklist.info = "设备故障";
                    else if (帧数据[4] == 0x05)
                        acklist.info = "扭矩未打开";
                    else
                        acklist.info = "未定义的异常";
                    ACKlist.Add(acklist);
                    return;
                }

                for (int k = 4; k < 帧数据.Count; k++)
                    acklist.bytes.Add(帧数据[k]);
            }

            // cmdcode selects the decoding below; only 0x3000 and 0x3001 keep a 16-bit value.
            int cmdcode;
            if (acklist.CMD == 0x3000 || acklist.CMD == 0x3001)
                cmdcode = acklist.CMD;
            else
                cmdcode = acklist.CMD & 0xff;

            // For command 2 the id becomes the first entry of 数据.
            if (acklist.CMD == 2)
                acklist.数据.Add(acklist.ID);

            // Each case reads fixed fields at fixed frame offsets; offset 5 is the first payload
            // byte of an 0xFE frame. A case that returns instead of breaking leaves the reply out
            // of ACKlist.
            if (len > 0)
            {
                switch (cmdcode)
                {
                    case 0x03:
                    case 0x04:
                    case 0x05:
                        acklist.数据.Add(工具.BytesToInt32_小端(帧数据, 5));
                        break;
                    case 0x06:
                        {

                            // The value is milliseconds shown as hours, minutes and seconds with
                            // three decimals, e.g. 3723004 gives 1h2m3.004s.
                            acklist.数据.Add(工具.BytesToInt32_小端(帧数据, 5));
                            long ms = acklist.数据[0];
                            long millisecond = ms % 1000;
                            ms /= 1000;
                            long second = ms % 60;
                            ms /= 60;
                            long minute = ms % 60;
                            ms /= 60;
                            long hour = ms;
                            acklist.info = string.Format("{0}h{1}m{2}.{3:D3}s", hour, minute, second, millisecond);
                        }
                        break;
                    case 0x07:
                        // The reply text is read as ASCII from len bytes starting at offset 5.
                        acklist.info = new string(Encoding.ASCII.GetChars(帧数据.ToArray(), 5, len));
                        break;

                    case 0x10:
                    case 0x11:
                        acklist.数据.Add(工具.BytesToUInt16_小端(帧数据, 5));
                        break;
                    case 0x12:
                        acklist.数据.Add(工具.BytesToInt32_小端(帧数据, 5));
                        break;
                    case 0x13:
                        acklist.数据.Add(工具.BytesToInt16_小端(帧数据, 5));
                        acklist.数据.Add(工具.BytesToInt16_小端(帧数据, 7));
                        acklist.数据.Add(工具.BytesToInt16_小端(帧数据, 9));
                        break;
                    case 0x14:
                        acklist.数据.Add(工具.BytesToInt32_小端(帧数据, 5));
                        acklist.数据.Add(工具.BytesToInt32_小端(帧数据, 9));
                        break;
                    case 0x15:
                    case 0x16:
                    case 0x17:
                    case 0x18:
                    case 0x19:
                        acklist.数据.Add(工具.BytesToUInt16_小端(帧数据, 5));
                        break;
                    case 0x2d:
                        // PPMcmd_应答 returns fewer than two values when the payload's first byte
                        // and length match no known layout. A 0x63 result with a nonzero status is
                        // an error reply.
                        acklist.数据 = PPMcmd_应答(acklist.bytes.ToArray());

                        if (acklist.数据.Count < 2)
                        {
                            acklist.fault = true;
                            acklist.info = "应答异常";
                        }
                        else if (acklist.数据[0] == 0x63 && acklist.数据[1] != 0)
                        {
                            //异常响应
                            acklist.fault = true;

                            if (acklist.数据[1] == 0x01)
                                acklist.info = "不支持该功能";
                            else if (acklist.数据[1] == 0x02)
                                acklist.info = "命令参数异常";
                            else
                                acklist.info = "未定义的异常";
                        }
                        else
                            acklist.info = "指令已执行";


                        break;
                    case 0x30:
                        acklist.数据.Add(工具.BytesToUInt16_小端(帧数据, 5));
                        break;
                    case 0x31:
                    case 0x32:
                        acklist.数据.Add(工具.BytesToUInt16_小端(帧数据, 5));
                        acklist.数据.Add(工具.BytesToUInt16_小端(帧数据, 7));
                        break;
                    case 0x33:
                        acklist.数据.Add(工具.BytesToInt16_小端(帧数据, 5));
                        break;
                    case 0x40:
                        acklist.数据.Add(帧数据[5]);
                        break;
                    case 0x41:
                    case 0x42:
                        acklist.数据.Add(工具.BytesToInt16_小端(帧数据, 5));
                        acklist.数据.Add(工具.BytesToInt16_小端(帧数据, 7));
                        break;
                    case 0x43:
                    case 0x44:
                        acklist.数据.Add(工具.BytesToInt32_小端(帧数据, 5));
                        acklist.数据.Add(工具.BytesToInt32_小端(帧数据, 9));
                        break;
                    case 0x47:
                        acklist.数据.Add(帧数据[5]);
                        acklist.数据.Add(帧数据[6]);
                        break;
                    case 0x48:
                    case 0x49:
                        acklist.数据.Add(工具.BytesToInt16_小端(帧数据, 5));
                        acklist.数据.Add(工具.BytesToInt16_小端(帧数据, 7));
                        break;
                    case 0x4A:
                        acklist.数据.Add(工具.BytesToInt32_小端(帧数据, 5));
                        acklist.数据.Add(工具.BytesToInt32_小端(帧数据, 9));
                        break;
                    case 0x4F:
                        acklist.数据.Add(工具.BytesToUInt16_小端(帧数据, 5));
                        break;
                    case 0x50:
                        acklist.数据.Add(帧数据[5]);
                        break;
                    case 0x51:
                    case 0x52:
                    case 0x53:
                    case 0x54:
                    case 0x55:
                        acklist.数据.Add(工具.BytesToInt16_小端(帧数据, 5));
                        break;
                    case 0x56:
                        acklist.数据.Add(工具.BytesToInt32_小端(帧数据, 5));
                        break;
                    case 0x57:
                    case 0x58:
                        acklist.数据.Add(工具.BytesToInt16_小端(帧数据, 5));
                        break;

                    case 0x78:
                        {

                            // Code 0x78 answers the firmware-update frames. Byte 4 is the
                            // sub-type, and 数据长度 must match it or the reply is discarded. 数据长度 is
                            // set only for 0xAC frames, so an 0xFE reply with this code is always
                            // discarded.
                            int type = 帧数据[4];
                            if (type == 1)
                            {
                                if (数据长度 != 12)
                                    return;
                                acklist.数据.Add(帧数据[4]);
                                acklist.数据.Add(帧数据[5]);
                                acklist.数据.Add(工具.BytesToUInt16_小端(帧数据, 6));
                                acklist.数据.Add(工具.BytesToInt32_小端(帧数据, 8));
                            }
                            else if (type == 2)
                            {
                                // Sub-type 2 has an optional second 2-byte field; a 4-byte payload
                                // stores 0 in its place, so 数据 always gets four entries.
                                if (数据长度 != 4 && 数据长度 != 6)
                                    return;
                                acklist.数据.Add(帧数据[4]);
                                acklist.数据.Add(帧数据[5]);
                                acklist.数据.Add(工具.BytesToUInt16_小端(帧数据, 6));
                                if (数据长度 == 6)
                                    acklist.数据.Add(工具.BytesToUInt16_小端(帧数据, 8));
                                else
                                    acklist.数据.Add(0);
                            }
                            else
                                return;

                        }
                        break;

                    case 0x3000:
                        acklist.数据.Add(帧数据[5]);
                        break;
                    case 0x3001:
                        acklist.数据.Add(工具.BytesToInt16_小端(帧数据, 5));
                        break;

                    // Codes without a case are still appended, with no decoded values, when the
                    // command lies between 1 and 0x7F; anything else is dropped.
                    default:
                        if (acklist.CMD > 0 && acklist.CMD < 0x80)
                        { }
                        else
                            return;
                        break;
                }

            }
            ACKlist.Add(acklist);
        }


        /// <summary>
        /// Serves the 0xDC firmware-update frames and the reset frame, changing pack in place and
        /// returning it. First it writes the total frame length into byte 2. Then it runs the two
        /// running sums over all but the last byte and stores the second in the last byte. Headers
        /// other than 0xDC start both sums from 发送帧头 and 应答帧头 instead of zero.
        /// </summary>
        private byte[] 校验计算(byte[] pack)
        {
            if (pack.Length > 2)
                pack[2] = (byte)pack.Length;

            byte check = 0;
            byte check2 = 0;
            if (pack[0] != 0xdc)
            {
                check = 发送帧头;
                check2 = 应答帧头;
            }
            for (int i = 0; i < pack.Length - 1; i++)
            {
                check += pack[i];
                check2 += check;
            }
            check2 += check;
            pack[pack.Length - 1] = check2;
            return pack;
        }
        /// <summary>
        /// A read is a write with no payload, e.g. 读取(1, 0x10) yields FE 06 01 10 10 25.
        /// </summary>
        public byte[] 读取(int id, int cmd)
        {
            return 写入(id, cmd, null);
        }

        /// <summary>
        /// Builds an 0xFE frame: header, total length, id, command low byte then high byte,
        /// payload, then the 8-bit sum of all preceding bytes.
        /// </summary>
        public byte[] 写入(int id, int cmd, byte[] datas)
        {
            byte 帧头 = 0xfe;

            List<byte> list = new List<byte>();
            list.Add(帧头);
            list.Add(0x00);
            list.Add((byte)id);
            // 0x2b–0x2d are sent as 0x2000–0x2002 and 0x3000 and 0x3001 unchanged. Every other
            // code gains 0x1000, e.g. 0x10 goes out as 0x1010. 数据解析 maps replies back the same
            // way.
            if (cmd == 0x2b || cmd == 0x2c || cmd == 0x2d)
            {
                switch (cmd)
                {
                    case 0x2b:
                        cmd = 0x2000;
                        break;
                    case 0x2c:
                        cmd = 0x2001;
                        break;
                    case 0x2d:
                        cmd = 0x2002;
                        break;
                    default:
                        break;
                }
            }
            else if (cmd == 0x3000 || cmd == 0x3001)
            {

            }
            else
                cmd += 0x1000;

            list.Add((byte)(cmd & 0xff));
            list.Add((byte)((cmd >> 8) & 0xff));

            if (datas != null)
            {
                list.AddRange(datas);
            }

            // The length counts the checksum byte appended after it, so a frame with no payload
            // has length 6.
            list[1] = (byte)(list.Count + 1);
            byte checks = 0;
            for (int i = 0; i < list.Count; i++)
            {
                checks += list[i];
            }
            list.Add(checks);


            return list.ToArray();
        }

        /// <summary>
        /// Packs the values for a write command into payload bytes, with a field width set per
        /// command. An empty list or an unknown command gives an empty array. Multi-field commands
        /// leave out missing trailing values, e.g. 0x13 with two values encodes only those two
        /// fields.
        /// </summary>
        public byte[] 数据转数组(int cmd, List<int> datas)
        {
            List<byte> re = new List<byte>();
            int cont = datas.Count;
            if (cont < 1)
                return re.ToArray();
            switch (cmd)
            {
                case 0x01:
                    return 工具.DataToBytes_小端(datas[0], 4);
                case 0x10:
                    return 工具.DataToBytes_小端(datas[0], 2);
                case 0x11:
                    return 工具.DataToBytes_小端(datas[0], 2);
                case 0x12:
                    return 工具.DataToBytes_小端(datas[0], 4);
                case 0x13:
                    {
                        foreach (byte b in 工具.DataToBytes_小端(datas[0], 2))
                            re.Add(b);
                        if (cont < 2)
                            break;
                        foreach (byte b in 工具.DataToBytes_小端(datas[1], 2))
                            re.Add(b);
                        if (cont < 3)
                            break;
                        foreach (byte b in 工具.DataToBytes_小端(datas[2], 2))
                            re.Add(b);
                        return re.ToArray();
                    }
                case 0x14:

                    {
                        foreach (byte b in 工具.DataToBytes_小端(datas[0], 4))
                            re.Add(b);
                        if (cont < 2)
                            break;
                        foreach (byte b in 工具.DataToBytes_小端(datas[1], 4))
                            re.Add(b);
                        return re.ToArray();
                    }
                case 0X15:
                case 0X16:
                case 0X17:
                case 0X18:
                case 0X19:
                    return 工具.DataToBytes_小端(datas[0], 2);
                case 0x2E:
                case 0x2F:
                    return 工具.DataToBytes_小端(datas[0], 4);
                case 0x30:
                    return 工具.DataToBytes_小端(datas[0], 2);
                case 0x31:
                case 0x32:
                    {
                        foreach (byte b in 工具.DataToBytes_小端(datas[0], 2))
                            re.Add(b);
                        if (cont < 2)
                            break;
                        foreach (byte b in 工具.DataToBytes_小端(datas[1], 2))
                            re.Add(b);
                        return re.ToArray();
                    }
                case 0x33:
                    return 工具.DataToBytes_小端(datas[0], 2);
                case 0x40:
                    return 工具.DataToBytes_小端(datas[0], 1);
                case 0x41:
                case 0x42:
                    {
                        foreach (byte b in 工具.DataToBytes_小端(datas[0], 2))
                            re.Add(b);
                        if (cont < 2)
                            break;
                        foreach (byte b in 工具.DataToBytes_小端(datas[1], 2))
                            re.Add(b);
                        return re.ToArray();
                    }
                case 0x43:
                case 0x44:
                    {
                        foreach (byte b in 工具.DataToBytes_小端(datas[0], 4))
                            re.Add(b);
                        if (cont < 2)
                            break;
                        foreach (byte b in 工具.DataToBytes_小端(datas[1], 4))
                            re.Add(b);
                        return re.ToArray();
                    }
                case 0x47:
                    {
                        foreach (byte b in 工具.DataToBytes_小端(datas[0], 1))
                            re.Add(b);
                        if (cont < 2)
                            break;
                        foreach (byte b in 工具.DataToBytes_小端(datas[1], 1))
                            re.Add(b);
                        return re.ToArray();
                    }
                case 0x48:
                case 0x49:
                    {
                        foreach (byte b in 工具.DataToBytes_小端(datas[0], 2))
                            re.Add(b);
                        if (cont < 2)
                            break;
                        foreach (byte b in 工具.DataToBytes_小端(datas[1], 2))
                            re.Add(b);
                        return re.ToArray();
                    }
                case 0x4A:
                    {
                        foreach (byte b in 工具.DataToBytes_小端(datas[0], 4))
                            re.Add(b);
                        if (cont < 2)
                            break;
                        foreach (byte b in 工具.DataToBytes_小端(datas[1], 4))
                            re.Add(b);
                        return re.ToArray();
                    }
                case 0x4F:
                    return 工具.DataToBytes_小端(datas[0], 2);
                case 0X51:
                    return 工具.DataToBytes_小端(datas[0], 2);
                case 0x55:
                    return 工具.DataToBytes_小端(datas[0], 4);
                case 0x3000:
                    return 工具.DataToBytes_小端(datas[0], 1);
                case 0x3001:
                    return 工具.DataToBytes_小端(datas[0], 2);
                default:
                    break;
            }
            return re.ToArray();
        }



        /// <summary>
        /// Decodes a PPM reply payload by its first byte and exact length: 0x63 needs 2 bytes, 0x64
        /// needs 8, 0x65 needs 24 and 0x66 needs 10. Any other combination gives an empty list.
        /// Single bytes are kept as they are, and 2- and 4-byte fields are read through 工具.
        /// </summary>
        public List<int> PPMcmd_应答(byte[] bytes)
        {
            List<int> re = new List<int>();
            if (bytes.Length < 1)
                return re;

            if (bytes[0] == 0x63 && bytes.Length == 2)
            {
                re.Add(bytes[0]);
                re.Add(bytes[1]);
            }
            if (bytes[0] == 0x64 && bytes.Length == 8)
            {
                re.Add(bytes[0]);
                re.Add(bytes[1]);
                re.Add(工具.BytesToInt16_小端(bytes, 2));
                re.Add(工具.BytesToInt32_小端(bytes, 4));
            }
            if (bytes[0] == 0x65 && bytes.Length == 24)
            {
                re.Add(bytes[0]);
                re.Add(bytes[1]);
                re.Add(bytes[2]);
                re.Add(bytes[3]);
                re.Add(工具.BytesToInt16_小端(bytes, 4));
                re.Add(工具.BytesToInt16_小端(bytes, 6));
                re.Add(工具.BytesToInt16_小端(bytes, 8));
                re.Add(工具.BytesToInt16_小端(bytes, 10));
                re.Add(工具.BytesToInt32_小端(bytes, 12));
                re.Add(工具.BytesToInt16_小端(bytes, 16));
                re.Add(bytes[18]);
                re.Add(bytes[19]);
                re.Add(工具.BytesToInt16_小端(bytes, 20));
                re.Add(工具.BytesToInt16_小端(bytes, 22));
            }
            if (bytes[0] == 0x66 && bytes.Length == 10)
            {
                re.Add(bytes[0]);
                re.Add(bytes[1]);
                re.Add(工具.BytesToInt16_小端(bytes, 2));
                re.Add(工具.BytesToInt16_小端(bytes, 4));
                re.Add(工具.BytesToInt16_小端(bytes, 6));
                re.Add(工具.BytesToInt16_小端(bytes, 8));
            }

            return re;
        }
        /// <summary>
        /// Wraps a ready PPM payload in an 0xFE frame with command 0x2002, framed exactly as 写入
        /// frames 0x2d; a null payload gives null.
        /// </summary>
        public byte[] PPMcmd(int type, int id, byte[] bytes)
        {
            if (bytes == null)
                return null;
            byte 帧头 = 0xfe;
            int cmd = 0x2002;

            List<byte> list = new List<byte>();
            list.Add(帧头);
            list.Add(0x00);
            list.Add((byte)id);
            list.Add((byte)(cmd & 0xff));
            list.Add((byte)((cmd >> 8) & 0xff));

            list.AddRange(bytes);

            list[1] = (byte)(list.Count + 1);
            byte checks = 0;
            for (int i = 0; i < list.Count; i++)
            {
                checks += list[i];
            }
            list.Add(checks);


            return list.ToArray();
        }
        /// <summary>
        /// The first value selects the payload layout and the count must match it; the payload is
        /// then framed. Layouts 101 and 102 (0x65 and 0x66) use the field widths PPMcmd_应答 decodes
        /// for those codes. The list must not be empty, and an unmatched layout still yields a
        /// frame with no payload.
        /// </summary>
        public byte[] PPMcmd(int type, int id, List<int> datas)
        {

            List<byte> list = new List<byte>();

            if (datas[0] == 1 && datas.Count == 2)
            {
                list.Add((byte)datas[0]);
                list.Add((byte)datas[1]);
            }
            if (datas[0] == 3 && datas.Count == 3)
            {
                list.Add((byte)datas[0]);
                list.Add((byte)datas[1]);
                foreach (byte b in 工具.DataToBytes_小端(datas[2], 2))
                    list.Add(b);
            }

            // Layout 4 sends 0 as its second byte whatever datas[1] holds; layout 102 does the
            // same.
            if (datas[0] == 4 && datas.Count == 3)
            {
                list.Add((byte)datas[0]);
                list.Add(0);
                foreach (byte b in 工具.DataToBytes_小端(datas[2], 2))
                    list.Add(b);
            }
            if (datas[0] == 101 && datas.Count == 14)
            {
                list.Add((byte)datas[0]);
                list.Add((byte)datas[1]);
                list.Add((byte)datas[2]);
                list.Add((byte)datas[3]);
                foreach (byte b in 工具.DataToBytes_小端(datas[4], 2))
                    list.Add(b);
                foreach (byte b in 工具.DataToBytes_小端(datas[5], 2))
                    list.Add(b);
                foreach (byte b in 工具.DataToBytes_小端(datas[6], 2))
                    list.Add(b);
                foreach (byte b in 工具.DataToBytes_小端(datas[7], 2))
                    list.Add(b);
                foreach (byte b in 工具.DataToBytes_小端(datas[8], 4))
                    list.Add(b);
                foreach (byte b in 工具.DataToBytes_小端(datas[9], 2))
                    list.Add(b);
                list.Add((byte)datas[10]);
                list.Add((byte)datas[11]);
                foreach (byte b in 工具.DataToBytes_小端(datas[12], 2))
                    list.Add(b);
                foreach (byte b in 工具.DataToBytes_小端(datas[13], 2))
                    list.Add(b);

            }

            if (datas[0] == 102 && datas.Count == 6)
            {
                list.Add((byte)datas[0]);
                list.Add(0);
                foreach (byte b in 工具.DataToBytes_小端(datas[2], 2))
                    list.Add(b);
                foreach (byte b in 工具.DataToBytes_小端(datas[3], 2))
                    list.Add(b);
                foreach (byte b in 工具.DataToBytes_小端(datas[4], 2))
                    list.Add(b);
                foreach (byte b in 工具.DataToBytes_小端(datas[5], 2))
                    list.Add(b);
            }

            return PPMcmd(type, id, list.ToArray());
        }



        /// <summary>
        /// Builds the 9-byte reset frame with 发送帧头 as header and command 0x01; the type argument is
        /// replaced, and 校验计算 fills in the length and checksum.
        /// </summary>
        public byte[] 复位命令(int type, int id)
        {
            type = 发送帧头;
            List<byte> list = new List<byte>();
            list.Add((byte)type);
            list.Add((byte)id);
            list.Add(0x00);
            list.Add(0x01);
            list.Add(0xf1);
            list.Add(0xf2);
            list.Add(0xf3);
            list.Add(0xf4);
            list.Add(0x00);
            return 校验计算(list.ToArray());
        }
        /// <summary>
        /// Builds the firmware-update handshake, 13 bytes in all: header 0xDC, command 0x78,
        /// sub-type 1. With the 0xDC header 校验计算 starts its sums from zero.
        /// </summary>
        public byte[] iap握手命令(int type, int id)
        {
            type = 0xdc;
            List<byte> list = new List<byte>();
            list.Add((byte)type);
            list.Add((byte)id);
            list.Add(0x00);
            list.Add(0x78);
            list.Add(0x01);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0xF1);
            list.Add(0xF2);
            list.Add(0xF3);
            list.Add(0xF4);
            list.Add(0x00);
            return 校验计算(list.ToArray());
        }


        /// <summary>
        /// Builds one firmware-update data frame from at most 128 bytes of fileDatas starting at
        /// dataIndex. It advances dataIndex past them, so repeated calls walk the file. Layout:
        /// 0xDC, id, length, 0x78, sub-type 2, last-chunk flag, packIndex low byte then high byte,
        /// data, checksum.
        /// </summary>
        public byte[] iap发送文件内容(int type, int id, byte[] fileDatas, ref int dataIndex, int packIndex)
        {
            type = 0xdc;
            bool over = false;
            // The flag is 1 when 128 or fewer bytes remain; e.g. a 300-byte file goes out as 128,
            // 128 and 44 bytes, and only the third frame is flagged. If dataIndex already equals
            // the file length, the result is a flagged frame with no data.
            int 剩余字节数 = fileDatas.Length - dataIndex;
            if (剩余字节数 > 128)
                剩余字节数 = 128;
            else
                over = true;

            List<byte> list = new List<byte>();
            list.Add((byte)type);
            list.Add((byte)id);
            list.Add(0x00);
            list.Add(0x78);
            list.Add(0x02);
            if (over)
                list.Add(0x01);
            else
                list.Add(0x00);

            list.Add((byte)packIndex);
            list.Add((byte)(packIndex >> 8));
            while (剩余字节数 > 0)
            {
                list.Add(fileDatas[dataIndex]);
                dataIndex++;
                剩余字节数--;
            }
            list.Add(0x00);

            return 校验计算(list.ToArray());
        }

        /// <summary>
        /// Builds the firmware-update jump command, 10 bytes in all: 0xDC header, command 0x78,
        /// sub-type 3.
        /// </summary>
        public byte[] iap跳转命令(int type, int id)
        {
            type = 0xdc;
            List<byte> list = new List<byte>();
            list.Add((byte)type);
            list.Add((byte)id);
            list.Add(0x00);
            list.Add(0x78);
            list.Add(0x03);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            list.Add(0x00);
            return 校验计算(list.ToArray());
        }


    }
}
