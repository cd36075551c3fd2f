/*
 * Holds one decoded reply. RCW协议.数据解析 sets the header fields, copies the raw payload into bytes
 * and puts decoded values in 数据. For error replies it also sets fault and info, and it appends the
 * object to ACKlist.
 */
using System.Collections.Generic;

namespace PCtool_ELMEREX
{
    public class 应答包
    {
        public 应答包()
        {
            timeout = false;
            fault = false;

            TYPE = 0;
            ID = 0;

            CMD = 0;
            数据 = new List<int>();
            bytes = new List<byte>();
            info = "";
            canopen = null;
        }
        public bool timeout = false;    //响应超时
        public bool fault = false;      //设备故障

        public int TYPE = 0; //协议帧头
        public int ID = 0;  //设备id

        public int CMD = 0; //响应命令码

        public List<int> 数据 = new List<int>();   //数组
        public List<byte> bytes = new List<byte>();
        public string info = "";
        public CANopen canopen = null;
    }
}
