/*
 * Handles a serial link to a device. SerialOperation opens one port at 8 data bits, no parity and
 * one stop bit, and sends UTF-8 text lines or frames written as hex pairs. Received bytes pile up
 * in a concurrent queue until the buffer ends with a fixed trailer; the instance then passes
 * itself to OnReceiveProductInfo, and that consumer must drain the queue because nothing in this
 * class dequeues. Product keeps static display strings, sends the product-info request and turns
 * decoded reply bytes into a V_ProductInfo. SerialOpen must succeed before any send, since every
 * send checks serialStatus.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using NLog;

namespace ChipApp.Pages
{
    public static class Product
    {
        /// <summary>
        /// Shared by every caller; SerialOpen puts it back to this placeholder on each successful
        /// open, and ProductInfo overwrites it only for codes 1 and 2.
        /// </summary>
        public static string name = "- - - -";
        public static string version = "- - - -";
        public static string type = "- - - -";
        public static void ReadProductInfo(SerialOperation so)
        {
            // Fixed request frame for product information, written as hex pairs.
            so.SerialSendHex("59736543686970001d00001d");
        }

        public static ChipApp.Model.V_ProductInfo ProductInfo(byte name, byte type, byte version1, byte version2, byte version3, byte version4)
        {
            ChipApp.Model.V_ProductInfo productInfo = new ChipApp.Model.V_ProductInfo();
            // Codes other than 1 and 2 leave Name null.
            if (name == 0x02)
            {
                productInfo.Name = "医院呼叫产品";
                Product.name = "医院呼叫产品";
            }
            else if (name == 0x01)
            {
                productInfo.Name = "无线接收手表";
                Product.name = "无线接收手表";
            }

            version = version1.ToString() + "." + version2.ToString() + "." + version3.ToString() + "." + version4.ToString();
            // The type is kept as the decimal text of the byte, so 1 becomes "1" rather than a
            // name.
            productInfo.Type = type.ToString();
            productInfo.Version = version;

           
            return productInfo;
        }
    }


    public class SerialOperation
    {
        /// <summary>
        /// One port object is reused for every open and close of this instance.
        /// </summary>
        public SerialPort sp = new SerialPort();
        /// <summary>
        /// Becomes true only after Open succeeds and false after Close. The send methods check this
        /// flag, not the port itself.
        /// </summary>
        public bool serialStatus { get; set; }
        public StringBuilder builder = new StringBuilder();
        public string[] Com = new string[5];
        public int BuffLen;
        public System.Timers.Timer time1 = new System.Timers.Timer(1000d);
        public byte[] Buff = new byte[500];
        public int BootLoaderFlag = 0;
        public int TimeTick = 0;

        public Action<SerialOperation> OnReceiveProductInfo { get; set; }//定义一个代理委托,绑定获取产品信息事件
        public Action OnFinishNotify { get; set; }//隐藏遮罩层
        public bool AllowNotify { get; set; }

        private Logger logger = LogManager.GetCurrentClassLogger();

    
        /// <summary>
        /// Returns a new array each call, in ascending order. SerialOpen parses the chosen entry
        /// with Convert.ToInt32.
        /// </summary>
        public string[] GetBaudrate() // 初始化串口波特率
        {
            string[] _Baudrate = new string[10];
            _Baudrate[0] = "2400";
            _Baudrate[1] = "9600";
            _Baudrate[2] = "19200";
            _Baudrate[3] = "38400";
            _Baudrate[4] = "57600";
            _Baudrate[5] = "115200";
            _Baudrate[6] = "500000";
            _Baudrate[7] = "1000000";
            _Baudrate[8] = "1500000";
            _Baudrate[9] = "2000000";
            return _Baudrate;
        }

        /// <summary>
        /// Reflects the ports the system reports at the moment of the call; the list may be empty.
        /// </summary>
        public static IList<string> SerialCheck() //检查端口
        {
            List<string> Port = new List<string>();
            Port.AddRange(SerialPort.GetPortNames());
            return Port;
        }

        /// <summary>
        /// When the port is already open, the new port and baud are ignored and true is returned. A
        /// non-numeric baud throws from Convert outside the try below.
        /// </summary>
        public bool SerialOpen(string port, string baud = "9600")//打开串口
        {
            if (!serialStatus)
            {
                sp.PortName = port;
                sp.BaudRate = Convert.ToInt32(baud);
                sp.StopBits = StopBits.One;
                sp.DataBits = 8;
                sp.Parity = Parity.None;                               
                // The handlers are removed before they are added, so reopening the same instance
                // raises each event once.
                sp.DataReceived -= Sp_DataReceived;
                sp.PinChanged -= SerialPort_PinChanged;
                sp.DataReceived += new SerialDataReceivedEventHandler(Sp_DataReceived);
                sp.PinChanged += new SerialPinChangedEventHandler(SerialPort_PinChanged);
                try
                {
                    sp.Open();
                    serialStatus = true;
                    // Clears any product name decoded during an earlier session.
                    Product.name = "- - - -";
                }
                catch (Exception)
                {
                    // A busy or missing port is swallowed here; the caller only sees false.
                    serialStatus = false;
                }
            }
            return serialStatus;

        }

        /// <summary>
        /// Returns true when the port was already closed. Returns false only if Close throws, and
        /// then serialStatus stays true.
        /// </summary>
        public bool SerialClose()   //关闭串口
        {
            if (serialStatus)
            {
                try
                {
                    sp.Close();
                    serialStatus = false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }
        public bool SerialSendChar(string data)//发送数据
        {
            if (serialStatus)
            {
                try
                {
                    sp.Encoding = System.Text.Encoding.UTF8;
                    // WriteLine adds the port's NewLine after the text, so the device receives a
                    // terminated line.
                    sp.WriteLine(data);                    
                    return true;
                }
                catch (Exception ex)
                {
                    
                    logger.Error(ex.Message);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public bool SerialSendHex(string data)//发送数据
        {
            if (serialStatus)
            {
                try
                {
                    // The string must hold an even number of hex digits; a trailing odd digit is
                    // dropped, and a non-hex pair throws and is reported.
                    byte[] dataArray = new byte[data.Length / 2];
                    // Each pair becomes one byte, e.g. "1d00" gives 0x1D, 0x00.
                    for (int i = 0; i < (data.Length / 2); i++)
                    {
                        dataArray[i] = Convert.ToByte(data.Substring(i * 2, 2), 16);
                    }

                    sp.Write(dataArray, 0, (data.Length / 2));
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("发送数据时发生错误:" + ex.Message, "错误提示");
                    return false;
                }
            }
            else
            {
                MessageBox.Show("串口未打开", "错误提示");
                return false;
            }
        }

        /// <summary>
        /// Only a break condition raises a message; other pin changes are ignored.
        /// </summary>
        private void SerialPort_PinChanged(object sender, System.IO.Ports.SerialPinChangedEventArgs e) //串口断开
        {
            if (e.EventType == System.IO.Ports.SerialPinChange.Break)
            {
                MessageBox.Show("关闭串口！", "错误提示");
            }
        }




                
        /// <summary>
        /// The receive handler fills this queue; the OnReceiveProductInfo handler empties it. A
        /// frame split across several DataReceived events is rebuilt here.
        /// </summary>
        public ConcurrentQueue<byte> resultBytes { get; set; } = new ConcurrentQueue<byte>();
        public void Sp_DataReceived(object sender, SerialDataReceivedEventArgs e)//数据接收处理
        {
            // The event can fire with nothing left to read, because an earlier handler may already
            // have taken the bytes; an empty read returns without touching the queue.
            byte[] data = new byte[sp.BytesToRead];
            sp.Read(data, 0, data.Length);
            if (data.Length == 0)
            {
                return;
            }
            else
            {
                for (int j = 0; j < data.Length; j++)
                {
                    resultBytes.Enqueue(data[j]);
                }

                // Snapshots the whole queue so the end-of-frame check sees bytes from earlier
                // chunks too.
                byte[] _resultBytes = resultBytes.ToArray();

                logger.Info($"接收数据长度:{_resultBytes.Length}");
                // A reply is complete when the buffered bytes end with 01 FF 08 11; until then
                // chunks keep accumulating in resultBytes.
                if (_resultBytes.Length >= 11 && _resultBytes[_resultBytes.Length - 1] == 0x11 && _resultBytes[_resultBytes.Length - 2] == 0x08 && _resultBytes[_resultBytes.Length - 3] == 0xFF && _resultBytes[_resultBytes.Length - 4] == 0x01)
                {
                    logger.Info($"接收数据完成:{_resultBytes[_resultBytes.Length - 1]}-{_resultBytes[_resultBytes.Length - 2]}-{_resultBytes[_resultBytes.Length - 3]}-{_resultBytes[_resultBytes.Length - 4]}");
                    //解析完成，调用代理
                    if(OnReceiveProductInfo != null)
                    {
                        // The handler runs on a pool thread, so it must marshal UI work itself; a
                        // new chunk arriving meanwhile can start a second handler on the same
                        // queue.
                        Task.Run(() =>
                        {
                            OnReceiveProductInfo.Invoke(this);
                            logger.Info("调用代理完成");
                        });
                    }                    
                }
                
            }
        }
    }
}
