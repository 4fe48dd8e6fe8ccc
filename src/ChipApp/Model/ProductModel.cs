/*
 * Holds a settings key name, a firmware update progress text, and a product's name, version and
 * type as exchanged in JSON.
 */
using System;

namespace ChipApp.Model
{
    public class AppConst
    {
        public const string USERLANG = "userLanguage";

    }

    class V_FirmwareUpdate
    {
        public string updateSchedule = string.Empty;//更新进度
       
    }

    public class V_ProductInfo
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Type { get; set; }
    }

}
