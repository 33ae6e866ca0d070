using Newtonsoft.Json;

namespace Logging.OP
{
    public class ToStringConverter
    {
        /// <summary>
        /// The public fields and properties of the object as JSON; "null" for null.
        /// </summary>
        public static string ToStringForLogging(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
