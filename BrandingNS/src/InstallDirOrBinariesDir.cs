/*
 * Picks the directory INSTALLDIR resolves to: the fixed Program Files (x86) product folder when
 * the current process is rundll32, powershell or InstallerHandler, and otherwise the directory of
 * the running module.
 */
using System;
using System.IO;
using Logging.Shared;

namespace BrandingNS
{
    internal class InstallDirOrBinariesDir
    {
        public string GetInstallDirOrBinariesDir()
        {
            if (ShouldPreferInstallDir())
            {
                return GetInstallDir_InProgramFilesX86();
            }

            return GetBinariesDir();
        }

        public string GetInstallDir_InProgramFilesX86()
        {
            return $@"{Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)}\{Branding.CompanyName}\{Branding.ProductName_WithoutCompany}{Path.DirectorySeparatorChar}";
        }

        public bool ShouldPreferInstallDir()
        {
            // Matching ignores case, and GetFileNameWithoutExtension strips ".exe" from
            // InstallerHandler.exe, because ProcessName carries no extension.
            return CurrentProcessName_Cached.Get().Equals("rundll32", StringComparison.OrdinalIgnoreCase)
                || CurrentProcessName_Cached.Get().Equals("powershell", StringComparison.OrdinalIgnoreCase)
                || CurrentProcessName_Cached.Get().Equals(Path.GetFileNameWithoutExtension("InstallerHandler.exe"), StringComparison.OrdinalIgnoreCase);
        }

        public string GetBinariesDir()
        {
            return new DirectoryOfThisModule().GetDirectoryOfThisModule();
        }
    }
}
