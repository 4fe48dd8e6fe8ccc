/*
 * Start page behind the first window: it picks the UI language, finds the device's serial port and
 * then opens the main window on it. CheckSerialPort opens every listed port and sends a query text
 * on each. A well-formed reply names a port, which is stored in portList and reported to the page
 * through getPort(), and the ports opened here are then closed. Settings are read from and written
 * to the app's config file. Text handed to the page's script is escaped with JsString.
 */
using ChipApp.Model;
using ChipApp.Pages;
using ChipApp.Utils;
using DSkin.DirectUI;
using DSkin.Forms;
using NLog;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ChipApp.Pages
{
    public class index : MiniBlinkPage
    {
        //增加多语言支持
        List<string> langList = new List<string>() { "en_US", "zh_CN", "zh_TW" };

        public index()
        {
            //设置语言
            string lang = GetUserStore(AppConst.USERLANG);
            // A stored language outside langList, including an empty value, is replaced by en_US
            // and saved back.
            if (!langList.Exists(u => u == lang))
            {
                lang = "en_US";
                SetUserStore(AppConst.USERLANG, lang);
            }

            LangUtil.SetCulture(lang);

            portList = new List<string>();
            portDic = new Dictionary<string, SerialOperation>();
            Id = "wrapper";
        }

        private List<string> portList;

        private Dictionary<string, SerialOperation> portDic;

        Logger logger = LogManager.GetCurrentClassLogger();

        [JSFunction]
        public void ShowMainForm(string port)
        {
            logger.Info("主界面");
            OwnerForm.Hide();
            // The port picked on this page is passed to Form2, where callpage's ConnectRf reads it
            // back and opens it.
            new Form2(@"res://ChipApp/Views/callpage.html")
            {
                Port = port
            }.Show();
        }

        [JSFunction]
        public void CloseForm()
        {
            Form1 form = OwnerForm as Form1;

            form.Hide();

            form.CloseForm();
        }

        [JSFunction]
        public void CheckSerialPort()
        {
            var list = SerialOperation.SerialCheck();

            foreach (var item in list)
            {
                SerialOperation so = new SerialOperation();

                // Dictionary.Add throws on a port name already present, so calling this twice with
                // the same port listed fails.
                portDic.Add(item, so);

                bool result = so.SerialOpen(item, "9600");
                if (result)
                {
                    //成功输出
                    so.OnReceiveProductInfo += delegate (SerialOperation ser)
                    {
                        List<byte> RecieveBuffer = new List<byte>();
                        while (ser.resultBytes.Count > 0)
                        {
                            var ok = ser.resultBytes.TryDequeue(out var value);
                            if (ok)
                            {
                                RecieveBuffer.Add(value);
                            }
                            else
                            {
                                //出队列失败
                            }
                        }

                        if (RecieveBuffer.Count < 11)
                        {
                            return;
                        }

                        // The last 11 bytes of the received data are cut off before the text is
                        // read, and at least 8 bytes must remain.
                        RecieveBuffer.RemoveRange(RecieveBuffer.Count - 11, 11);
                        if (RecieveBuffer.Count >= 8)
                        {
                            // The reply is accepted only when byte 7 is ':' and, after newlines
                            // are removed, the text splits into exactly three parts, e.g.
                            // "ABCDEFG:PORT:COM3" gives COM3.
                            if (RecieveBuffer[7] == ':')
                            {
                                string replyText = Encoding.UTF8.GetString(RecieveBuffer.ToArray());
                                string singleLine = replyText.Replace("\n", string.Empty);
                                string[] arrayStr = singleLine.Split(':');
                                if (arrayStr.Length == 3)
                                {
                                    string portStr = arrayStr[2];
                                    portList.Add(portStr);

                                    // Every listed port not yet reported is closed, and then the
                                    // reported port itself is closed as well.
                                    List<string> noLoadingList = list.Where(u => !portList.Contains(u)).ToList();
                                    foreach (var port in noLoadingList)
                                    {
                                        portDic[port].SerialClose();
                                    }

                                    ExecJs("getPort()");
                                    // The portDic indexer throws KeyNotFoundException if the
                                    // reported name is not one of the ports opened here.
                                    ClosePort(portStr);
                                }
                            }

                        }
                    };


                    so.SerialSendChar("IxneRex:PORT:" + item);
                }
            }
        }

        public void ExecJs(string fun)
        {
            // Invoke runs the script call on the UI thread, so callers on other threads can use
            // this method.
            Invoke(new Action(() =>
            {
                InvokeJS(fun);
            }));
        }
        public void ClosePort(string port)
        {
            portDic[port].SerialClose();
        }

        [JSFunction]
        public string GetPortList()
        {
            return portList.ToJSON();
        }


        [JSFunction]
        public void SetUserStore(string name, string value)
        {
            // Every call, whatever the key, also sets the thread culture from value, so value must
            // be a culture name such as zh_CN.
            AppSettingUtil.UpdateAppConfig(name, value);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(value.Replace('_', '-'));
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        }

        [JSFunction]
        public string GetUserStore(string name)
        {
            if (ConfigurationManager.AppSettings[name] != null)
            {
                return ConfigurationManager.AppSettings[name];
            }
            else
            {
                return string.Empty;
            }
        }

        [JSFunction]
        public void ShowProductInfo(string productInfo)
        {
            // An empty productInfo yields a new V_ProductInfo with default fields.
            V_ProductInfo obj = productInfo.ToObjFromJSON<V_ProductInfo>();

            InvokeJS($"setInfo('{JsString(obj.Name)}','{JsString(obj.Type)}','{JsString(obj.Version)}');");

        }

        internal static string JsString(object value)
        {
            // Backslashes are escaped first so the ones added for quotes and line breaks are not
            // doubled; it's becomes it\'s, and null becomes an empty string.
            return Convert.ToString(value).Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }
    }
}
