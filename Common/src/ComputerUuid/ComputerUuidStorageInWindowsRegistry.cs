using System;
using System.Reflection;
using Common.WindowsRegistry;
using Logging.Api;
using Microsoft.Win32;

namespace Common.ComputerUuid
{
    /// <summary>
    /// Keeps a persistent GUID in the registry value below, creating it on first use and verifying
    /// it on every read.
    /// </summary>
    public class ComputerUuidStorageInWindowsRegistry
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Computer has Universally Unique IDentifier (UUID). From http://en.wikipedia.org/wiki/Uuid : "The term globally unique identifier (GUID) is also used"
        /// </summary>
        private const string RegistryKeyName = @"Software\Classes\kb4cuuid.1\CLSID";

        private const string RegistryValueName = "kb4cuuid";

        public Guid Get()
        {
            Guid result = Guid.Empty;

            RegistryValue registryValue = new RegistryValue(RegistryView.Default);
            if (registryValue.Exists(RegistryKeyName, RegistryValueName))
            {
                string text = registryValue.Read(RegistryKeyName, RegistryValueName);
                // An unparsable value, including an empty one, is replaced with a new GUID. The
                // previous identity is lost, and this is logged as an error.
                if (!Guid.TryParse(text, out result))
                {
                    result = MakeNewComputerUuid();
                    registryValue.Write(RegistryKeyName, RegistryValueName, result.ToString());
                    Logger.Error($"In '{RegistryKeyName}\\{RegistryValueName}' the value stored is '{text}'. This is not a valid GUID. Created new GUID '{result}' and stored it in the Windows registry.");
                }
            }
            else
            {
                // No value yet: a new GUID is generated and written.
                result = MakeNewComputerUuid();
                registryValue.Write(RegistryKeyName, RegistryValueName, result.ToString());
                Logger.Information($"Created new GUID '{result}' and stored it in the Windows registry.");
            }

            // Read registry and check that it has the expected value. 
            // Sometimes the value is empty, probably if a registry export with an empty value exists.
            string actualGuidAsTextInRegistry = registryValue.Read(RegistryKeyName, RegistryValueName);
            // The value is read back after any write. An unparsable or different value throws, so
            // callers never get a GUID that the registry does not hold.
            if (
                (!Guid.TryParse(actualGuidAsTextInRegistry, out Guid actualGuid))
                || 
                (result != actualGuid))
            {
                string errorMessage = $"In the registry the actual value is '{actualGuidAsTextInRegistry}' and the expected value is '{result}'.";
                Logger.Error(errorMessage);
                throw new InvalidOperationException(errorMessage);
            }

            Logger.Debug($"<< Windows Registry value '{RegistryKeyName}\\{RegistryValueName}' has value '{result}'. Result {result}.");
            return result;
        }

        /// <summary>
        /// Not very robust, just checks whether computer UUID exists or not.
        /// If the Windows Registry value exists and is meant as anti-reset protection, then the value should be checked. (So don't rely on AppEvent.FirstRun.)
        /// </summary>
        public void CreateComputerUuidAndStoreItIfNeeded()
        {
            // Called only for the side effect; the exception on a failed read-back still
            // propagates.
            Get();
        }

        private Guid MakeNewComputerUuid()
        {
            // A random GUID; no machine data goes into it.
            return Guid.NewGuid();
        }
    }
}
