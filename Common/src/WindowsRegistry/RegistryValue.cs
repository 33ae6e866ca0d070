/*
 * Reads, tests and writes string values under HKEY_LOCAL_MACHINE in the registry view chosen at
 * construction, which selects the 32-bit or 64-bit registry. Each call opens the base key and
 * subkey afresh and disposes both, so no handle outlives a call.
 */
using Microsoft.Win32;

namespace Common.WindowsRegistry
{
    /// <summary>
    /// One string value under HKEY_LOCAL_MACHINE, in the given registry view.
    /// </summary>
    public class RegistryValue
    {
        private readonly RegistryView registryView;

        public RegistryValue(RegistryView registryView)
        {
            this.registryView = registryView;
        }

        public bool Exists(string keyName, string valueName)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, this.registryView))
            using (RegistryKey key = baseKey.OpenSubKey(keyName))
            {
                // A missing subkey makes key null, which gives false. A value holding an empty
                // string still counts as existing.
                return key?.GetValue(valueName) != null;
            }
        }

        /// <summary>
        /// Empty when the key or the value is missing.
        /// </summary>
        public string Read(string keyName, string valueName)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, this.registryView))
            using (RegistryKey key = baseKey.OpenSubKey(keyName))
            {
                // Non-string values come back through ToString, for example a DWORD 5 reads as
                // "5".
                return key?.GetValue(valueName)?.ToString() ?? string.Empty;
            }
        }

        public void Write(string keyName, string valueName, string value)
        {
            // CreateSubKey creates any missing keys along the path and opens the key writable. The
            // value is always stored as a string type, replacing any earlier value and kind.
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, this.registryView))
            using (RegistryKey key = baseKey.CreateSubKey(keyName))
            {
                key.SetValue(valueName, value, RegistryValueKind.String);
            }
        }
    }
}
