/*
 * Lets a user drive a device over a serial port with RCW协议 frames. The buttons parse the ID as
 * decimal, the command as hex and the comma-separated data from text boxes, then build a frame and
 * write it, all inside 执行 so that bad input or port errors are only logged. Received bytes are
 * read on the serial thread, handed to the UI thread and fed to the protocol object. Its answers
 * are logged, plotted or used to step a firmware upgrade. The upgrade fields are shared: 升级_Click
 * sends only the handshake, and 升级步骤 sends each packet as answers arrive.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Windows;
using Microsoft.Win32;

namespace PCtool_ELMEREX
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Keeps partly received bytes and the answer list between reads, so one instance serves
        /// the whole session.
        /// </summary>
        RCW协议 协议 = new RCW协议(0xca, 0xac);
        SerialPort 串口 = new SerialPort();
        List<int> 曲线数据 = new List<int>();

        /// <summary>
        /// Null means no upgrade is running; 升级index is the next file offset, advanced through ref
        /// by iap发送文件内容.
        /// </summary>
        byte[] 升级文件 = null;
        int 升级index = 0;
        int 升级包号 = 0;

        public MainWindow()
        {
            InitializeComponent();
            串口.DataReceived += 串口_DataReceived;
        }

        void 记录(string text)
        {
            日志.AppendText(text + "\n");
            日志.ScrollToEnd();
        }

        //输入错误或串口异常只记录，不退出
        void 执行(Action 动作)
        {
            try
            {
                动作();
            }
            catch (Exception ex)
            {
                记录(ex.Message);
            }
        }

        void 发送(byte[] 帧)
        {
            if (!串口.IsOpen)
            {
                记录("串口未打开");
                return;
            }
            串口.Write(帧, 0, 帧.Length);
            记录("发送: " + BitConverter.ToString(帧));
        }

        int 设备ID()
        {
            return int.Parse(ID框.Text);
        }

        int 命令码()
        {
            // Hex is read without a prefix: "2d" gives 0x2D, while "0x2d" throws and the error is
            // logged.
            return int.Parse(命令框.Text, NumberStyles.HexNumber);
        }

        List<int> 数据值()
        {
            List<int> re = new List<int>();
            // "1, -2, 772" gives [1, -2, 772]; an empty box or a trailing comma throws.
            foreach (string s in 数据框.Text.Split(','))
                re.Add(int.Parse(s.Trim()));
            return re;
        }

        void 打开_Click(object sender, RoutedEventArgs e)
        {
            执行(() =>
            {
                if (串口.IsOpen)
                {
                    串口.Close();
                    打开按钮.Content = "打开";
                    记录("串口已关闭");
                    return;
                }
                串口.PortName = 端口框.Text;
                串口.BaudRate = int.Parse(波特率框.Text);
                串口.Open();
                打开按钮.Content = "关闭";
                记录("串口已打开");
            });
        }

        void 读取_Click(object sender, RoutedEventArgs e)
        {
            执行(() => 发送(协议.读取(设备ID(), 命令码())));
        }

        void 写入_Click(object sender, RoutedEventArgs e)
        {
            执行(() =>
            {
                int id = 设备ID();
                int cmd = 命令码();
                List<int> datas = 数据值();
                //PPM命令
                if (cmd == 0x2d)
                    发送(协议.PPMcmd(0, id, datas));
                else
                    发送(协议.写入(id, cmd, 协议.数据转数组(cmd, datas)));
            });
        }

        void 复位_Click(object sender, RoutedEventArgs e)
        {
            执行(() => 发送(协议.复位命令(0, 设备ID())));
        }

        void 升级_Click(object sender, RoutedEventArgs e)
        {
            执行(() =>
            {
                int id = 设备ID();
                OpenFileDialog 对话框 = new OpenFileDialog();
                if (对话框.ShowDialog() != true)
                    return;
                升级文件 = File.ReadAllBytes(对话框.FileName);
                升级index = 0;
                升级包号 = 0;
                发送(协议.iap握手命令(0, id));
            });
        }

        void 升级步骤(应答包 包)
        {
            if (升级文件 == null)
                return;
            // A first data value of 1 answers the handshake and 2 answers a packet; any other
            // value is ignored. After the last packet the jump command is sent and the file is
            // cleared, so later 0x78 answers do nothing.
            if (包.数据[0] == 1)
            {
                //握手应答，发第一包
                发送(协议.iap发送文件内容(0, 包.ID, 升级文件, ref 升级index, 升级包号));
            }
            else if (包.数据[0] == 2)
            {
                if (升级index < 升级文件.Length)
                {
                    // The first packet goes out as number 0, and each later one is numbered one
                    // higher.
                    升级包号++;
                    发送(协议.iap发送文件内容(0, 包.ID, 升级文件, ref 升级index, 升级包号));
                }
                else
                {
                    发送(协议.iap跳转命令(0, 包.ID));
                    升级文件 = null;
                    记录("升级完成");
                }
            }
        }

        void 串口_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] datas = new byte[串口.BytesToRead];
            串口.Read(datas, 0, datas.Length);
            // A single read may hold part of a frame or several frames, and the protocol object
            // buffers them. The log and plot controls are touched only on the UI thread.
            Dispatcher.BeginInvoke(new Action(() => 执行(() => 接收处理(datas))));
        }

        void 接收处理(byte[] datas)
        {
            byte[] 帧 = 协议.数据接收(datas);
            if (帧 != null)
                记录("接收: " + BitConverter.ToString(帧));
            foreach (应答包 包 in 协议.ACKlist)
            {
                if (包.fault)
                    记录(string.Format("ID {0} CMD 0x{1:X} 异常: {2}", 包.ID, 包.CMD, 包.info));
                else if (包.CMD == 0x78)
                    升级步骤(包);
                else
                {
                    记录(string.Format("ID {0} CMD 0x{1:X} 数据 {2} {3}", 包.ID, 包.CMD, string.Join(",", 包.数据), 包.info));
                    if (包.数据.Count > 0)
                    {
                        曲线数据.Add(包.数据[0]);
                        曲线.SetupData(曲线数据);
                        滚动条.Maximum = 曲线数据.Count;
                    }
                }
            }
            // Clearing after handling keeps each answer from being logged or acted on twice.
            协议.ACKlist.Clear();
        }

        void 滚动条_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            曲线.OffsetX(e.NewValue);
        }
    }
}
