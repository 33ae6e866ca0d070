using System;
using System.IO;

namespace BrandingNS
{
    /// <summary>
    /// Directories outside the symbolic name scheme; each result except the backup ends in a
    /// separator.
    /// </summary>
    public class ExoticDirectories
    {
        public string GetDataDir_Parent_LogsDir()
        {
            return $@"{GetDataDir_Parent_Dir()}Logs{Path.DirectorySeparatorChar}";
        }

        public string GetDataDir_Parent_Dir()
        {
            // The company level folder shared above DATADIR, e.g. C:\ProgramData\QuadaVia\.
            return $@"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\{Branding.CompanyName}{Path.DirectorySeparatorChar}";
        }

        public string GetDataDir_Backup_Dir()
        {
            // Sibling of DATADIR with ".bak" appended and no trailing separator, e.g.
            // ...\QuadaVia\Password Exposure Test.bak.
            return new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR).TrimEnd(System.IO.Path.DirectorySeparatorChar) + ".bak";
        }

        public string GetInstallDir_Parent_Dir()
        {
            // The separator is trimmed first; otherwise GetParent would return the install
            // directory itself.
            return $@"{Directory.GetParent(DirectoryPathEndSeparator.TrimEnd(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.INSTALLDIR))).FullName}{Path.DirectorySeparatorChar}";
        }
    }
}
