/*
 * Treats the product as installed when the display version read by
 * WindowsRegistryAddRemovePrograms is non-empty. A null or empty value means not installed. The
 * value and the result are logged.
 */
using System.Reflection;
using Logging.Api;

namespace Common.Msi
{
    public class MsiIsInstalledDetector
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool IsOurProductInstalled()
        {
            bool result = false;
            string displayVersionAsString = new Common.WindowsRegistry.WindowsRegistryAddRemovePrograms().ReadDisplayVersionAsString();
            result = !string.IsNullOrEmpty(displayVersionAsString);
            Logger.Debug($"<< displayVersionAsString '{displayVersionAsString}' result '{result}'");
            return result;
        }
    }
}
