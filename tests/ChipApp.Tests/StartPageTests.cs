/*
 * Checks the start view and the functions it shares with the device view. The stored language sets
 * the UI culture, and a probed port that answers as a receiver is listed. ShowMainForm opens the
 * call window on the chosen port. Both windows save the language and show product info in the same
 * way.
 */
using ChipApp.Pages;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ChipApp.Tests
{
    public class StartPageTests
    {
        [Fact]
        public void StartSetsTheCultureToTheStoredLanguage()
        {
            // An unrelated culture is set first, so the assertion shows that opening the start
            // window changed it.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");

            Form1 start = Pages.StartWindow();

            string stored = (string)start.Run("GetUserStore('userLanguage')");
            Assert.Contains(stored, new[] { "en_US", "zh_CN", "zh_TW" });
            // A stored value such as zh_CN becomes the culture name zh-CN.
            Assert.Equal(stored.Replace('_', '-'), Thread.CurrentThread.CurrentUICulture.Name);
        }

        [Fact]
        public void ReceiverReplyListsItsPort()
        {
            Form1 start = Pages.StartWindow();
            start.Run("CheckSerialPort()");

            var probed = Pages.Field<Dictionary<string, SerialOperation>>(start, "portDic");
            // The reply goes to the object probing Pages.Port, and its text names that same port.
            Pages.Reply(probed[Pages.Port], Encoding.UTF8.GetBytes("IxneRex:PORT:" + Pages.Port).Concat(Pages.Trailer).ToArray());

            Assert.Equal("[\"" + Pages.Port + "\"]", start.Run("GetPortList()"));
            Assert.True(Pages.Sent("getPort()"));
        }

        [Fact]
        public void ShowMainFormOpensTheCallWindowOnThePort()
        {
            Form1 start = Pages.StartWindow();
            start.Show();

            // The start window is hidden, not closed, and the new Form2 must be the only one open;
            // both are disposed so later tests meet no leftover windows.
            start.Run("ShowMainForm('/dev/ttyS9')");

            Form2 call = Application.OpenForms.OfType<Form2>().Single();
            Assert.Equal("res://ChipApp/Views/callpage.html", call.Text);
            Assert.Equal("/dev/ttyS9", call.Port);
            Assert.False(start.Visible);
            call.Dispose();
            start.Dispose();
        }

        [Fact]
        public void SetUserStoreSavesTheLanguageAndSetsTheCulture()
        {
            Form1 start = Pages.StartWindow();
            Form2 device = Pages.CallWindow();
            device.Run("mainpage.html");
            // The setting is written to the configuration file that every test reads, so the old
            // value is restored in finally.
            string before = (string)start.Run("GetUserStore('userLanguage')");
            try
            {
                start.Run("SetUserStore('userLanguage', 'zh_TW')");
                Assert.Equal("zh_TW", Stored());
                Assert.Equal("zh-TW", Thread.CurrentThread.CurrentUICulture.Name);

                device.Run("SetUserStore('userLanguage', 'zh_CN')");
                Assert.Equal("zh_CN", Stored());
                Assert.Equal("zh-CN", Thread.CurrentThread.CurrentUICulture.Name);
            }
            finally
            {
                start.Run($"SetUserStore('userLanguage', '{before}')");
            }
        }

        static string Stored()
        {
            // OpenExeConfiguration reads the file afresh, so this sees what SetUserStore saved.
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["userLanguage"].Value;
        }

        [Fact]
        public void ProductInfoIsEscapedForTheView()
        {
            string info = "ShowProductInfo('{\"Name\":\"O\\u0027Brien\",\"Type\":\"1\",\"Version\":\"1.0\"}')";
            Pages.StartWindow().Run(info);
            Form2 device = Pages.CallWindow();
            device.Run("mainpage.html");
            // The same JSON gives type 1 on the start view and W on the device view, with the
            // apostrophe escaped for the script in both.
            device.Run(info);

            Assert.True(Pages.Sent("setInfo('O\\'Brien','1','1.0');"));
            Assert.True(Pages.Sent("setInfo('O\\'Brien','W','1.0');"));
        }
    }
}
