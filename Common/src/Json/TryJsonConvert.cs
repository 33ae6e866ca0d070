/*
 * Deserializes JSON with Newtonsoft.Json and reports malformed input as a false return instead of
 * an exception. On failure the out value is null or default(T).
 */
using System.Reflection;
using Logging.Api;
using Logging.OP;
using Newtonsoft.Json;

namespace Common.Json
{
    public class TryJsonConvert
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Only JsonReaderException is caught and logged. Any other exception from JsonConvert
        /// still reaches the caller.
        /// </summary>
        public bool TryDeserializeObject(string value, out object result)
        {
            bool operation_isOk = false;

            result = null;
            try
            {
                result = JsonConvert.DeserializeObject(value);
                operation_isOk = true;
            }
            catch (JsonReaderException exc)
            {
                Logger.Error("[AcknowledgedException] [nothrow]", exc);
            }

            return operation_isOk;
        }

        /// <summary>
        /// JSON that is well formed but does not fit T can raise JsonSerializationException. That
        /// exception is not caught here and propagates.
        /// </summary>
        public bool TryDeserializeObject<T>(string value, out T result)
        {
            bool operation_isOk = false;

            result =  default(T);
            try
            {
                result = JsonConvert.DeserializeObject<T>(value);
                operation_isOk = true;
            }
            catch (JsonReaderException exc)
            {
                Logger.Error("[AcknowledgedException] [nothrow]", exc);
            }

            return operation_isOk;
        }
    }
}
