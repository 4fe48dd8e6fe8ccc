/*
 * Backs the embedded browser page: methods marked JSFunction are called from the page's script,
 * and results go back through InvokeJS calls to script functions such as setInfo, ShowSTip,
 * ShowFTip and resetButtons. GetProductInfo must run first, since it creates the SerialOperation
 * that every device command uses, opens the owner form's port and subscribes the handlers. Device
 * replies arrive in So_OnReceiveProductInfo, which drains the receive queue and recognises a reply
 * by its length and the byte at offset 8: product information, the service-name table, or call
 * records. Service names are cached in ServiceAndRecord and used to label records, which are
 * exported to a timestamped .xls file.
 */
using DSkin.DirectUI;
using DSkin.Forms;
using NLog;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO.Ports;
using System.Text;
using System.Threading.Tasks;
using ChipApp.Model;
using ChipApp.Utils;
using Resource;
using System.Linq;
using ChipApp.Pages;
using System.Windows.Forms;
using NLog.LayoutRenderers;
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;




namespace ChipApp.Pages
{
    public class mainpage : MiniBlinkPage
    {
        public mainpage()
        {
            Id = "wrapper";
        }

        private SerialOperation so;

        private Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set false after the first product reply, so that reply leaves so.AllowNotify alone while
        /// later ones set it.
        /// </summary>
        private bool IsFirstShowProd = true;
        /// <summary>
        /// 获取产品信息
        /// </summary>
        [JSFunction]
        public void ShowProductInfo(string productInfo)
        {
            // Expects JSON with Name, Version and Type; one known device name is replaced by its
            // English text and type "1" by "W", other values pass unchanged, and each goes through
            // index.JsString into the setInfo call.
            var productObj = ChipApp.Utils.JsonUtil.ToObjFromJSON<V_ProductInfo>(productInfo);
            switch (productObj.Name)
            {
                case "无线接收手表":
                    productObj.Name = "Wireless Wrist Watch Receiver";
                    break;
                default:
                    break;
            }

            switch (productObj.Type)
            {
                case "1":
                    productObj.Type = "W";
                    break;
                default:
                    break;
            }

            base.InvokeJS("setInfo('" + index.JsString(productObj.Name) + "','" + index.JsString(productObj.Type) + "','" + index.JsString(productObj.Version) + "');");
        }



        //写入配置文件
        //设置参数到配置文件里
        [JSFunction]
        public void SetUserStore(string name, string value)
        {

            // The value is both stored under the given name and applied as the culture, whatever
            // the name is.
            AppSettingUtil.UpdateAppConfig(name, value);
            LangUtil.SetCulture(value);
        }

        //获取配置文件
        [JSFunction]
        public string GetUserStore(string name)
        {
            // Missing keys yield an empty string rather than null.
            if (ConfigurationManager.AppSettings[name] != null)
            {
                string value = ConfigurationManager.AppSettings[name];
                return value;
            }
            else
                return string.Empty;

        }

        [JSFunction]
        public void GetProductInfo()
        {
            // Each call builds a new SerialOperation and replaces the field, so every later
            // command goes through the newest one.
            this.so = new SerialOperation();
            so.OnFinishNotify += So_OnFinishNotify;



            // The owner form must be a Form2; the receive handler and the product-info request are
            // attached only when the port opens, while the finish handler is attached either way.
            bool res = so.SerialOpen(((Form2)OwnerForm).Port);
            if (res)
            {
                logger.Info("加入委托事件");
                so.OnReceiveProductInfo += So_OnReceiveProductInfo;
                Product.ReadProductInfo(so);
            }


        }

        /// <summary>
        /// Shows the success tip whenever SerialOperation raises its finish notification.
        /// </summary>
        private void So_OnFinishNotify()
        {
            this.ShowSTip();
        }

        private void So_OnReceiveProductInfo(SerialOperation ser)
        {
            logger.Info("代理调用");
            try
            {
                ChipApp.Utils.LangUtil.SetCulture("");
                List<byte> results = new List<byte>();

                // Empties the receive queue into one list, so a single call treats every byte
                // buffered so far as one reply.
                while (ser.resultBytes.Count > 0)
                {
                    bool res = ser.resultBytes.TryDequeue(out byte result);
                    if (res)
                    {
                        results.Add(result);
                    }
                    else
                    {
                        Debug.WriteLine("fail");
                    }
                }
                // Drops the last 11 bytes, which are assumed to be the trailing frame bytes; fewer
                // than 11 buffered bytes are all dropped and get the no-data message below.
                results.RemoveRange(Math.Max(results.Count - 11, 0), Math.Min(results.Count, 11));
                // Fewer than 9 remaining bytes count as no data; otherwise byte 8 is the reply
                // kind, and the three checks below are independent ifs, each tied to its own
                // length pattern.
                if (results.Count >= 9)
                {
                    // A product reply is exactly 18 bytes with kind 29; bytes 11 to 16 hold the
                    // six fields passed to Product.ProductInfo.
                    if (results.Count == 18 && results[8] == 29)
                    {
                        logger.Info("代理调用获取产品");
                        if (results.Count >= 14)
                        {
                            var productInfo = Product.ProductInfo(results[11], results[12], results[13], results[14], results[15], results[16]);

                            Invoke(new Action(() =>
                            {
                                ShowProductInfo(ChipApp.Utils.JsonUtil.ToJSON(productInfo));
                            }));
                            // The first product reply after startup leaves so.AllowNotify
                            // unchanged; every later one sets it to true.
                            if (!IsFirstShowProd)
                            {
                                //隐藏遮罩层
                                so.AllowNotify = true;
                            }
                            else
                            {
                                IsFirstShowProd = false;
                            }
                        }
                        else
                        {
                            Debug.WriteLine("d.Count >= 14");
                        }
                    }

                    // A service reply is 1000 bytes read as 40 slots of 25 bytes; only slots whose
                    // own byte 8 is 3 add a name, so a skipped slot shifts later names down one
                    // index.
                    if (results.Count == 1000 && results[8] == 3)
                    {
                        logger.Info("代理调用获取服务");
                        for (int i = 0; i < 1000; i += 25)
                        {
                            if (results[i + 8] == 3)
                            {
                                StringBuilder builder = new StringBuilder();
                                // Each slot holds a 12-character name starting at offset 11; bytes
                                // outside the range NumToChar accepts come back as its fixed
                                // fallback text.
                                for (int j = 0; j < 12; j++)
                                {
                                    byte charCode = results[i + j + 11];
                                    var _charString = ServiceAndRecord.NumToChar(charCode);
                                    builder.Append(_charString);
                                }

                                // Names are only appended and nothing in these files clears the
                                // list, so GetRecords reads them only while the list is empty.
                                ServiceAndRecord.ServiceTypeList.Add(builder.ToString().Trim());
                            }
                        }

                        logger.Info("获取服务完成，调用前端");
                        //等待1秒
                        Task.Delay(1000).Wait();
                        // After blocking this handler for one second, tells the page script to run
                        // startExport.
                        Invoke(new Action(() =>
                        {
                            base.InvokeJS("startExport()");
                        }));

                    }


                    logger.Info($"d.Count：{results.Count}/d[8]:{results[8]}");
                    // A record reply is a multiple of 24 bytes with kind 4; each 24-byte record is
                    // decoded in place, its fields starting at offset 11 within the record.
                    if (results.Count % 24 == 0 && results[8] == 4 && results.Count >= 18)
                    {
                        logger.Info("代理调用开始导出");
                        System.Data.DataTable dt = new System.Data.DataTable();
                        dt.Columns.Add(new System.Data.DataColumn(Lang.ResourceManager.GetString("编号")));
                        dt.Columns.Add(new System.Data.DataColumn(Lang.ResourceManager.GetString("日期")));
                        dt.Columns.Add(new System.Data.DataColumn(Lang.ResourceManager.GetString("呼叫时间")));
                        dt.Columns.Add(new System.Data.DataColumn(Lang.ResourceManager.GetString("应答时间")));
                        dt.Columns.Add(new System.Data.DataColumn(Lang.ResourceManager.GetString("呼叫类型")));
                        dt.Columns.Add(new System.Data.DataColumn(Lang.ResourceManager.GetString("响应耗时")));

                        for (int i = 0; i < results.Count; i += 24)
                        {
                            System.Data.DataRow TempRow = dt.NewRow();


                            int DataIndex = 11 + i;
                            // Offsets 11 to 14 are the record number as four characters, 15 the
                            // service index, 16 to 18 year, month and day, 19 to 21 hour, minute
                            // and second, and 22 the response delay in seconds.
                            TempRow[0] = ServiceAndRecord.NumToChar(results[DataIndex++]) + ServiceAndRecord.NumToChar(results[DataIndex++]) + ServiceAndRecord.NumToChar(results[DataIndex++]) + ServiceAndRecord.NumToChar(results[DataIndex++]);
                            var _serverType = results[DataIndex++];
                            var _year = results[DataIndex++];
                            var _month = results[DataIndex++];
                            var _day = results[DataIndex++];
                            // The year byte is two-digit, so 24 becomes "2024" and 5 becomes "2005".
                            TempRow[1] = $"20{_year:D2}-{_month}-{_day}";
                            var _hour = results[DataIndex++];
                            var _minute = results[DataIndex++];
                            var _second = results[DataIndex++];
                            TempRow[2] = $"{_hour}:{_minute}:{_second}";
                            int TimeSent;
                            // 0xff marks no response: the delay column says so and, as with a
                            // timeout, TimeSent stays 0 so the response time shows as 0:0:0.
                            if (results[DataIndex] == 0xff)
                            {
                                //响应时间未知
                                TempRow[5] = Lang.ResourceManager.GetString("未响应");
                                TimeSent = 0;

                            }
                            //响应超时
                            else if (ServiceAndRecord.TimeOutNum < results[DataIndex])
                            {
                                //响应时间超时
                                TempRow[5] = Lang.ResourceManager.GetString("响应超时");
                                ServiceAndRecord.ExcelInterval = results[DataIndex].ToString() + "sec  (响应超时)";
                                TimeSent = 0;
                            }
                            else
                            {
                                //响应时间正常
                                TempRow[5] = $"{results[DataIndex]}{Lang.ResourceManager.GetString("秒")}";
                                ServiceAndRecord.ExcelInterval = results[DataIndex].ToString() + "sec";
                                TimeSent = _hour * 60 * 60 + _minute * 60 + _second + results[DataIndex];
                            }
                            // Response time is call time plus delay in seconds of the day,
                            // wrapping past midnight: 23:59:50 with a 15-second delay gives 86405,
                            // shown as 0:0:5; parts are not zero-padded.
                            var _respondHour = (byte)(TimeSent / 3600 % 24);
                            var _respondMinute = (byte)(TimeSent % 3600 / 60);
                            var _respondSecond = (byte)(TimeSent % 60);
                            TempRow[3] = $"{_respondHour}:{_respondMinute}:{_respondSecond}";
                            // The service byte indexes the cached name list directly; an index
                            // past its end throws, which the catch below reports.
                            TempRow[4] = ServiceAndRecord.ServiceTypeList[_serverType];
                            dt.Rows.Add(TempRow);
                        }


                        // The file is named from the current time down to ten-thousandths of a
                        // second, inside an Export folder under the application directory.
                        string ExportFileName = DateTime.Now.ToString("yyyyMMddHHmmssffff");
                        ExcelHelper excel = new ExcelHelper(AppDomain.CurrentDomain.BaseDirectory + "Export/" + $"{ExportFileName}.xls", dt);
                        string ExportRecord = Lang.ResourceManager.GetString("获取记录");

                        // Both outcomes re-enable the page buttons and show ExcelHelper's message
                        // as a success or failure tip.
                        excel.ExportSuccess += msg => base.Invoke(new Action(() => { base.InvokeJS("resetButtons();ShowSTip('" + msg + "')"); }));//重置按钮状态


                        excel.ExportFailure += msg => base.Invoke(new Action(() => { base.InvokeJS("resetButtons();ShowFTip('" + msg + "')"); }));

                        excel.DataTableToExcel();
                        logger.Info("导出完成");

                    }
                }
                else
                {
                    // Also reached when a reply had 19 or fewer bytes, since the last 11 are
                    // dropped first.
                    string msg = Lang.ResourceManager.GetString("未获取到任何数据");
                    Invoke(new Action(() =>
                    {
                        base.InvokeJS("resetButtons();ShowFTip('" + msg + "')");
                    }));
                }
            }
            catch (Exception ex)
            {
                // Any failure while decoding or exporting is logged with its stack trace, the
                // buttons are re-enabled and the message is shown in a dialog.
                logger.Error(ex.ToString());
                Invoke(new Action(() => base.InvokeJS("resetButtons()")));
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Used as the completion tip for commands; the script call is passed through Invoke like
        /// every other InvokeJS here.
        /// </summary>
        public void ShowSTip()
        {
            Invoke(new Action(() =>
            {
                base.InvokeJS("ShowSTip()");
            }));
        }


        //刷新
        [JSFunction]
        public void RefreshProductInfo()
        {
            // Reuses the SerialOperation from GetProductInfo; the success tip is shown right after
            // ReadProductInfo returns, independently of the reply.
            Product.ReadProductInfo(so);
            Invoke(new Action(() =>
            {
                base.InvokeJS("ShowSTip()");
            }));
        }

        //设置时间
        [JSFunction]
        public void SetTime(string time)
        {
            // Text that TimeSpan.TryParse rejects is ignored with no tip; only the hour, minute
            // and second parts are sent, so any day part is dropped.
            var res = TimeSpan.TryParse(time, out TimeSpan timeSpan);
            if (res)
            {
                DateTimeSet.TimeSet(timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, so);
                Invoke(new Action(() =>
                {
                    base.InvokeJS("ShowSTip()");
                }));
            }
        }

        //设置日期
        [JSFunction]
        public void SetDate(string date)
        {
            var res = DateTime.TryParse(date, out DateTime tempdate);
            if (res)
            {
                // The device takes a two-digit year: 2024-03-05 is sent as 24, 3, 5, matching the
                // "20" prefix added when records are decoded.
                DateTimeSet.DateSet(tempdate.Year - 2000, tempdate.Month, tempdate.Day, so);
                Invoke(new Action(() =>
                {
                    base.InvokeJS("ShowSTip()");
                }));
            }
        }

        //重启服务
        [JSFunction]
        public void Restart()
        {
            CommandControl.Reboot(so);
            Invoke(new Action(() =>
            {
                base.InvokeJS("ShowSTip()");
            }));
        }

        //恢复出厂设置
        [JSFunction]
        public void FactoryReset()
        {
            CommandControl.FactoryRestor(so);
            Invoke(new Action(() =>
            {
                base.InvokeJS("ShowSTip()");
            }));
        }

        //删除记录
        [JSFunction]
        public void DeleteRecords()
        {
            CommandControl.DeletRecordingInfo(so);
            Invoke(new Action(() =>
            {
                base.InvokeJS("ShowSTip()");
            }));
        }

        //删除配置
        [JSFunction]
        public void DeleteConfiguration()
        {
            CommandControl.DeletConfigInfo(so);
            Invoke(new Action(() =>
            {
                base.InvokeJS("ShowSTip()");
            }));
        }

        //获取记录
        [JSFunction]
        public void GetRecords()
        {
            // With an empty name cache the service names are read first, and the export follows
            // from their reply; once names are cached, records are read directly.
            if (ServiceAndRecord.ServiceTypeList.Count == 0)
            {
                ServiceAndRecord.ServiceType.Clear();
                CommandControl.ReadServerType(so);
            }
            else
            {
                CommandControl.ReadRecordingInfo(so);
            }
        }

        //开始导出
        [JSFunction]
        public void StartExport()
        {
            // Requests records whether or not the name cache is filled.
            CommandControl.ReadRecordingInfo(so);
        }

        //确定
        [JSFunction]
        public void SimOK()
        {
            // Each Sim method sends one key operation over so, with no tip or reply handling here.
            KeyOperation.Key_Ok(so);
        }

        [JSFunction]
        public void SimUp()
        {
            KeyOperation.Key_Up(so);
        }

        //向下
        [JSFunction]
        public void SimDown()
        {
            KeyOperation.Key_Down(so);
        }


        //取消
        [JSFunction]
        public void SimCancel()
        {
            KeyOperation.Key_Esc(so);
        }

        //退出menu
        [JSFunction]
        public void SimQuitMenu()
        {
            KeyOperation.Key_MenuEsc(so);
        }


        //显示menu
        [JSFunction]
        public void SimShowMenu()
        {
            KeyOperation.Key_MenuOk(so);
        }

        [JSFunction]
        public void CloseForm()
        {
            Form2 f = (Form2)OwnerForm;
            // Requires so from GetProductInfo; the serial port is closed before the owner form is
            // hidden and closed.
            so.SerialClose();
            f.Hide();
            f.CloseForm();
        }


    }
}
