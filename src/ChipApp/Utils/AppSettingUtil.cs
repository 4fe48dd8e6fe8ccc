/*
 * Writes one appSettings key to the executable's config file. Any existing entry is removed, the
 * new pair is added and the file is saved. The section is then reloaded so later
 * ConfigurationManager.AppSettings reads return the new value.
 */
using System.Collections.Generic;
using System.Configuration;

namespace ChipApp.Utils
{
    public class AppSettingUtil
    {
        /// <summary>
        /// 更新配置
        /// </summary>
        /// <param name="newKey"></param>
        /// <param name="newValue"></param>
        public static void UpdateAppConfig(string newKey, string newValue)
        {

            bool exist = false;
            foreach (var item in ConfigurationManager.AppSettings)
            {
                // Enumerating AppSettings yields key names, so this compares keys, not values.
                if (item.ToString() == newKey)
                {
                    exist = true;
                }
            }
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (exist)
            {
                configuration.AppSettings.Settings.Remove(newKey);
            }
            configuration.AppSettings.Settings.Add(newKey, newValue);
            configuration.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
            
        }
    }
}
