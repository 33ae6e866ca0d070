/*
 * Loads the saved CallHomeManagerState from an XML file whose path is fixed at construction. Every
 * failure, from a missing file to malformed XML, is logged and replaced by a freshly constructed
 * state, so callers do not handle exceptions.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Logging.Api;

namespace CallHome.Repositories
{
    public class CallHomeRepository
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string filePath;

        public CallHomeRepository(string filePath)
        {
            this.filePath = filePath;
        }

        /// <summary>
        /// The saved state; a missing or unreadable file gives an empty state.
        /// </summary>
        public CallHomeManagerState Load()
        {
            try
            {
                // File.OpenRead throws when the file is absent, so a first run also goes through
                // the error log and the empty fallback.
                using (var stream = File.OpenRead(this.filePath))
                {
                    return (CallHomeManagerState)new XmlSerializer(typeof(CallHomeManagerState)).Deserialize(stream);
                }
            }
            catch (Exception exc)
            {
                Logger.Error($"Could not load the call home state from '{this.filePath}'.", exc);
                return new CallHomeManagerState();
            }
        }
    }
}
