using BrandingNS;
using Microsoft.Win32;

namespace Common.WindowsRegistry
{
    /// <summary>
    /// This product's entry in Add/Remove Programs, written by its MSI.
    /// </summary>
    public class WindowsRegistryAddRemovePrograms
    {
        public const string UninstallKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{" + Branding.MsiProductId + "}";

        /// <summary>
        /// Empty when the product has no entry.
        /// </summary>
        public string ReadDisplayVersionAsString()
        {
            return new RegistryValue(RegistryView.Default).Read(UninstallKeyName, "DisplayVersion");
        }
    }
}
