/*
 * Checks the device view, which is reached by loading mainpage.html in a call window and asking
 * for product info. It tests that a product reply is shown and that records are exported to an
 * .xls sheet whose headers follow the stored language. Each reply goes straight into the page's
 * serial object with the shared trailer appended. ExportRecords answers the type and record
 * requests in turn, then reads back the file it wrote.
 */
using ChipApp.Pages;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace ChipApp.Tests
{
    public class DevicePageTests
    {
        [Fact]
        public void ProductReplyIsShown()
        {
            Form2 device = Pages.DeviceWindow();
            byte[] reply = new byte[18];
            reply[8] = 29;
            // The test expects the last four bytes to appear as version 1.2.3.4.
            new byte[] { 1, 1, 1, 2, 3, 4 }.CopyTo(reply, 11);

            Pages.Reply(Pages.Field<SerialOperation>(device, "so"), reply.Concat(Pages.Trailer).ToArray());

            Assert.True(Pages.Sent("setInfo('Wireless Wrist Watch Receiver','W','1.2.3.4');"));
        }

        [Fact]
        public void RecordsAreExportedInTheStoredLanguage()
        {
            string[][] sheet = ExportRecords();

            Assert.True(Pages.Sent("startExport()"));
            Assert.Equal(new[] { "No.", "Date", "Call time", "Answer time", "Call type", "Response time" }, sheet[0]);
            Assert.Equal(new[] { "0001", "2005-3-7", "10:59:50", "11:0:5", "Bill", "15s" }, sheet[1]);
            Assert.Equal(new[] { "0002", "2024-12-31", "23:5:0", "0:0:0", "Water", "No response" }, sheet[2]);
            Assert.True(Pages.Sent("resetButtons();ShowFTip('No data received')"));
        }

        [Fact]
        public void RecordHeadersFollowZhCn()
        {
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "zh_CN.config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"userLanguage\" value=\"zh_CN\" /></appSettings></configuration>");
            // The new domain reads its own configuration file, so the page there sees userLanguage
            // zh_CN and the setting saved by the test run is left alone.
            AppDomain domain = AppDomain.CreateDomain("zh_CN", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // The export runs inside the other domain, so the header row comes back through
                // domain data.
                domain.DoCallBack(() => AppDomain.CurrentDomain.SetData("header", ExportRecords()[0]));

                Assert.Equal(new[] { "编号", "日期", "呼叫时间", "应答时间", "呼叫类型", "响应耗时" }, (string[])domain.GetData("header"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Answers the device page's requests for service types and records, then reads back the
        /// sheet written under Export/; a last reply holds no data.
        /// </summary>
        static string[][] ExportRecords()
        {
            Form2 device = Pages.DeviceWindow();
            SerialOperation port = Pages.Field<SerialOperation>(device, "so");
            byte[] types = new byte[1000];
            Slot(types, 0, "Water");
            // Slots start 25 bytes apart; the assertions show record type 0 naming Water and type
            // 1 naming Bill.
            Slot(types, 25, "Bill");
            Pages.Reply(port, types.Concat(Pages.Trailer).ToArray());

            byte[] records = new byte[48];
            records[8] = 4;
            // Traced against the assertions: 48 48 48 49 gives 0001, type 1 gives Bill, 5 3 7
            // gives 2005-3-7, then call time 10:59:50, and 15 gives a 15s response, so the answer
            // time is 11:0:5.
            new byte[] { 48, 48, 48, 49, 1, 5, 3, 7, 10, 59, 50, 15 }.CopyTo(records, 11);
            // A last byte of 0xFF shows as No response, with answer time 0:0:0.
            new byte[] { 48, 48, 48, 50, 0, 24, 12, 31, 23, 5, 0, 0xFF }.CopyTo(records, 35);
            // The folder as the page names it: under the test host the base directory has no
            // trailing separator.
            string export = AppDomain.CurrentDomain.BaseDirectory + "Export/";
            // Only a file written after this time, which is set one second early, passes the
            // filter below; Single fails if no file or several files match.
            DateTime before = DateTime.Now.AddSeconds(-1);
            Pages.Reply(port, records.Concat(Pages.Trailer).ToArray());
            Pages.Reply(port, Encoding.ASCII.GetBytes("abc").Concat(Pages.Trailer).ToArray());

            string file = new DirectoryInfo(export).GetFiles("*.xls").Where(f => f.LastWriteTime >= before).Single().FullName;
            using (FileStream stream = File.OpenRead(file))
            {
                ISheet sheet = new HSSFWorkbook(stream).GetSheetAt(0);
                // LastRowNum is the zero-based index of the last row, so adding one reads every
                // row, header included.
                return Enumerable.Range(0, sheet.LastRowNum + 1)
                    .Select(r => sheet.GetRow(r).Cells.Select(c => c.StringCellValue).ToArray()).ToArray();
            }
        }

        /// <summary>
        /// Writes one type slot: byte 3 at offset 8 and the name padded to 12 ASCII bytes from
        /// offset 11.
        /// </summary>
        static void Slot(byte[] types, int at, string name)
        {
            types[at + 8] = 3;
            Encoding.ASCII.GetBytes(name.PadRight(12)).CopyTo(types, at + 11);
        }
    }
}
