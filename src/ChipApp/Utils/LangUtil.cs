/*
 * Sets the current thread's culture and UI culture from a name such as zh_TW, turned into zh-TW.
 * An empty name falls back to the language stored in appSettings, and if that stored value is also
 * missing, Replace throws.
 */
using System;
using System.Configuration;

namespace ChipApp.Utils
{
    public class LangUtil
    {
        /// <summary>
        /// 设置语言
        /// </summary>
        /// <param name="value"></param>
        public static void SetCulture(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = ConfigurationManager.AppSettings[ChipApp.Model.AppConst.USERLANG];
            }
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(value.Replace('_', '-'));
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        }
    }
}
