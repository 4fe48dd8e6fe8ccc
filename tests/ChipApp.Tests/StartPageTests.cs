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
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR");

            Form1 start = Pages.StartWindow();

            string stored = (string)start.Run("GetUserStore('userLanguage')");
            Assert.Contains(stored, new[] { "en_US", "zh_CN", "zh_TW" });
            Assert.Equal(stored.Replace('_', '-'), Thread.CurrentThread.CurrentUICulture.Name);
        }
    }
}
