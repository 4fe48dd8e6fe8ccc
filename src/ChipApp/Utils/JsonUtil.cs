/*
 * JSON helpers as extension methods over Newtonsoft.Json. ToJSON writes dates as yyyy-MM-dd
 * HH:mm:ss and turns null into an empty string. ToObjFromJSON returns a fresh T for null or empty
 * text instead of deserializing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace ChipApp.Utils
{
    public static class JsonUtil
    {
        public static string ToJSON(this object obj)
        {
            if (obj != null)
            {
                IsoDateTimeConverter timeConvert = new IsoDateTimeConverter()
                {
                    DateTimeFormat = "yyyy-MM-dd HH:mm:ss"
                };
                return JsonConvert.SerializeObject(obj, timeConvert);
            }
            else
                return string.Empty;
        }

        public static T ToObjFromJSON<T>(this string json) where T : new()
        {
            if (!string.IsNullOrEmpty(json))
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            else
                return new T();
        }
    }
}
