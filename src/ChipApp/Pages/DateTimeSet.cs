/*
 * Builds and sends the date and time setting frames. Each method range-checks its three fields and
 * reports the first bad one in a message box. Otherwise it appends the fields as two-digit hex
 * bytes, plus a trailing checksum byte, to a fixed hex prefix. The checksum adds the three field
 * bytes to 0x07 and 0x03 for the date, or to 0x08 and 0x03 for the time, keeps the low byte, then
 * takes it modulo 0xff.
 */
using ChipApp.Model;
using DSkin.Forms;
using NLog;
using System;
using System.Windows.Forms;

namespace ChipApp.Pages
{
    /// <summary>
    /// 时间设置
    /// </summary>
    public class DateTimeSet
    {
        public static void DateSet(int Year, int Month, int Day, SerialOperation so)
        {

            byte Year_, Month_, Day_;
            byte sum;
            // The year is range-checked as given, so a four-digit year gets the year message.
            Year_ = (byte)Year;
            // Convert.ToByte throws OverflowException for a month or day below 0 or above 255,
            // before any range check runs.
            Month_ = Convert.ToByte(Month);
            Day_ = Convert.ToByte(Day);
            if (Year > 99 || Year < 0)
            {
                MessageBox.Show("年份输入错误", "错误提示");
            }
            else if (Month_ > 12 || Month_ == 0)
            {
                MessageBox.Show("月份输入错误", "错误提示");
            }
            else if (Day_ > 31 || Day_ == 0)
            {
                MessageBox.Show("天输入错误", "错误提示");
            }
            else
            {
                string sendstr = "5973654368697000070003";
                sendstr += Year_.ToString("X2");
                sendstr += Month_.ToString("X2");
                sendstr += Day_.ToString("X2");
                // Example: 24, 5, 17 gives 24+5+17+7+3 = 56 (0x38), so the frame ends with the
                // bytes 18 05 11 38.
                sum = (byte)(Year_ + Month_ + Day_ + 0x07 + 0x03);
                sendstr += (sum % 0xff).ToString("X2");
                so.SerialSendHex(sendstr);
            }
        }

        public static void TimeSet(int Hour, int Minute, int Second, SerialOperation so)
        {
            byte Hour_, Minute_, Second_;
            byte sum;
            Hour_ = Convert.ToByte(Hour);
            Minute_ = Convert.ToByte(Minute);
            Second_ = Convert.ToByte(Second);
            if (Hour_ > 23)
            {
                MessageBox.Show("小时入错误", "错误提示");
            }
            else if (Minute_ > 59)
            {
                MessageBox.Show("分钟入错误", "错误提示");
            }
            else if (Second_ > 59)
            {
                MessageBox.Show("秒数入错误", "错误提示");
            }
            else
            {
                string sendstr = "5973654368697000080003";
                sendstr += Hour_.ToString("X2");
                sendstr += Minute_.ToString("X2");
                sendstr += Second_.ToString("X2");
                // Example: 12:30:45 gives 12+30+45+8+3 = 98 (0x62), so the frame ends with the
                // bytes 0C 1E 2D 62.
                sum = (byte)(Hour_ + Minute_ + Second_ + 0x08 + 0x03);
                sendstr += (sum % 0xff).ToString("X2");
                so.SerialSendHex(sendstr);
            }
        }
    }
}
