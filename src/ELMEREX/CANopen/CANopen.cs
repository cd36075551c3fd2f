/*
 * Models one CAN frame for the CANopen side. Every constructor starts with eight zero data bytes,
 * a standard data frame and length 0. SDOsend then rewrites the fields and those bytes in place
 * into an SDO download that writes one 32-bit value to a node.
 */
using System;
using System.Collections.Generic;

namespace PCtool_ELMEREX
{
    public class CANopen
    {
        //CANopen协议
        //数据长度为0-8字节
        public int funcID = 0;
        public int nodeID = 0;
        public int ID = 0;
        public int len = 0;
        public bool 标准帧 = true;
        public bool 数据帧 = true;

        public List<byte> bytes = new List<byte>();

        private void reset()
        {
            funcID = 0;
            nodeID = 0;

            ID = 0;
            len = 0;
            标准帧 = true;
            数据帧 = true;
            // Adds rather than clears, so bytes has exactly eight entries only because each
            // constructor calls this once on a fresh list; SDOsend indexes up to bytes[7].
            for (int i = 0; i < 8; i++)
                bytes.Add(0);
        }
        public CANopen()
        {
            reset();
        }
        public CANopen(int funcid, int nodeid)
        {
            reset();
            if (nodeid < 0 || nodeid > 127)
                nodeid = 0;
            funcID = funcid;
            nodeID = nodeid;
            ID = funcID + nodeID;
        }
        //SDO下载，用于写入从机节点对象字典数据的报文
        //index     16进制
        //subIndex  16进制
        public void SDOsend(int id, int index, int subIndex, UInt32 data)
        {
            if (id < 0 || id > 127)
                id = 0;
            funcID = 0x600;
            nodeID = id;
            // ID is function code plus node, e.g. node 5 gives 0x605; node numbers outside 0–127
            // become 0.
            ID = funcID + nodeID;
            len = 8;
            标准帧 = true;
            数据帧 = true;
            bytes[0] = 0x23;
            工具.DataAddToBytes_小端(index, 2, bytes, 1);
            bytes[3] = (byte)subIndex;
            工具.DataAddToBytes_小端(data, 4, bytes, 4);
        }
    }
}
