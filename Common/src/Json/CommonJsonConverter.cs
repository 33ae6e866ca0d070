/*
 * Static wrappers over Newtonsoft.Json's JsonConvert with its default settings. Any exception from
 * JsonConvert reaches the caller unchanged.
 */
using Newtonsoft.Json;

namespace Common.Json
{
    public class CommonJsonConverter
    {
        public static object DeserializeObject(string value)
        {
            return JsonConvert.DeserializeObject(value);
        }

        public static T DeserializeObject<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }

        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
