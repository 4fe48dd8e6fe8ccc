/*
 * Keeps process-wide state shared with mainpage: the service names decoded from the device, the
 * response-time limit used when exporting call records, and an NPOI .xls workbook. Rows are
 * appended to the workbook's "Call Records" sheet from the six Excel* strings, which must be set
 * before each WriteLogToExcel call. The workbook is saved either to a fixed file or to a path
 * chosen in a save dialog. A timer callback counts ticks and reports a timeout once more than five
 * have passed while a log or config fetch flag is set.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace ChipApp.Pages
{
    public static class ServiceAndRecord
    {
        private static int TimeTick { get; set; } = 0;
        public static List<byte> ServiceType { get; set; } = new List<byte>();

        /// <summary>
        /// Filled in arrival order by mainpage from the service-name reply; a record's service-type
        /// byte is used directly as the index into this list.
        /// </summary>
        public static List<string> ServiceTypeList { get; set; } = new List<string>();
        public static string[] ServerType { get; set; } = new string[40];
        /// <summary>
        /// Response seconds above this value are reported as timed out; a response byte is at most
        /// 255, so with the default of 3600 that branch is never taken.
        /// </summary>
        public static int TimeOutNum { get; set; } = 3600;
        private static int RecordingTimeOut { get; set; }// 记录信息超时    
        private static System.Timers.Timer myTimer { get; set; }
        public static bool LogTimerFlag { get; set; } = false;
        public static bool ConfigTimerFlag { get; set; } = false;

        public static string ExcelNum { get; set; }
        public static string ExcelData { get; set; }
        public static string ExcelCallTime { get; set; }
        public static string ExcelRespondTime { get; set; }
        public static string ExcelCallType { get; set; }
        public static string ExcelInterval { get; set; }
        public static HSSFWorkbook hssfworkbook { get; set; } = new HSSFWorkbook();
        /// <summary>
        /// Index of the next sheet row WriteLogToExcel fills; each call advances it by one.
        /// </summary>
        public static int row { get; set; }
        public static List<string> Test { get; set; } = new List<string>();


        public static void SetRecordingTimeOut(string TimeOut)
        {
            // A null argument throws at Trim; text such as " 30 " parses to 30, while empty or
            // non-numeric text shows an error and keeps the previous value.
            if (!int.TryParse(TimeOut.Trim(), out int _TimeOut))
            {
                MessageBox.Show("未设置时间", "错误提示");
                return;
            }
            else
            {
                RecordingTimeOut = _TimeOut;                
                MessageBox.Show("设置成功，设置的值为：" + _TimeOut.ToString() + "秒", "通知");
            }
        }

        public static void SaveToExcel() // 保存为Excel表的方法
        {
            // FileMode.Create overwrites any existing Example1.xls in the current working
            // directory.
            System.IO.FileStream file = new System.IO.FileStream("Example1.xls", System.IO.FileMode.Create);
            hssfworkbook.Write(file);
            file.Close();
        }

        public static void WriteLogToExcel()
        {
            // 将记录写入工作表的下一行
            HSSFSheet data = (HSSFSheet)hssfworkbook.GetSheet("Call Records");
            // GetSheet finds the sheet by name, so the workbook must already contain "Call
            // Records"; each call fills columns 0 to 5 of one row at the current index.
            data.CreateRow(row);
            data.GetRow(row).CreateCell(0).SetCellValue(ExcelNum);
            data.GetRow(row).CreateCell(1).SetCellValue(ExcelData);
            data.GetRow(row).CreateCell(2).SetCellValue(ExcelCallTime);
            data.GetRow(row).CreateCell(3).SetCellValue(ExcelRespondTime);
            data.GetRow(row).CreateCell(4).SetCellValue(ExcelCallType);
            data.GetRow(row).CreateCell(5).SetCellValue(ExcelInterval);
            row++;
        }

        public static string NumToChar(int number)//数字转字符
        {
            // Only 32 (space) and 48 to 122 (digits, letters and some punctuation) become one
            // ASCII character, e.g. 65 gives "A"; any other value returns the fixed error text,
            // which then appears inline in the callers' output.
            if ((number >= 48) && (number <= 122))
            {
                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                byte[] byteArray = new byte[] { (byte)number };
                string strCharacter = asciiEncoding.GetString(byteArray);
                return strCharacter;

            }
            else if (number == 32)
            {
                ASCIIEncoding asciiEncoding = new ASCIIEncoding();
                byte[] byteArray = new byte[] { (byte)number };
                string strCharacter = asciiEncoding.GetString(byteArray);
                return strCharacter;
            }
            else
                return "数字不在转换范围内";
        }

        public static void SaveClick()// 点击事件 保存为Excel表
        {
            string filename = "";

            SaveFileDialog saveFile = new SaveFileDialog();
            saveFile.Filter = "Excel表格（*.xls）|*.xls";
            saveFile.FilterIndex = 1;
            saveFile.RestoreDirectory = true;
            // Cancelling the dialog writes nothing and leaves ServerType[0] untouched.
            if (saveFile.ShowDialog() == DialogResult.OK)
            {
                filename = saveFile.FileName;
                System.IO.FileStream file = new System.IO.FileStream(filename, System.IO.FileMode.Create);
                hssfworkbook.Write(file);
                file.Close();
                ServerType[0] = "";
            }
        }

        private static void ServerTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Both fetch modes share TimeTick, and the log flag is tested first, so while it is
            // set the config timeout is not checked on that tick.
            TimeTick++;
            if (LogTimerFlag == true)
            {
                if (TimeTick > 5)
                {
                    // Clearing the flag before the message means the timeout is reported once, not
                    // on every later tick.
                    LogTimerFlag = false;
                    ServerType[0] = " ";
                    MessageBox.Show("获取记录信息超时，\r\n请重新获取", "通知");
                }
            }
            else if (ConfigTimerFlag == true)
            {
                if (TimeTick > 5)
                {
                    ConfigTimerFlag = false;
                    MessageBox.Show("获取配置信息超时，\r\n请重新获取", "通知");
                }
            }
        }
    }
}
