/*
 * Maps ProductPathSymbolicName values to absolute paths and names by parsing the member's text.
 * Directory lookups resolve the three underscore-free roots directly and build the rest by
 * recursing on the part before the first underscore, then appending each later segment as a
 * subfolder. File lookups split at the last underscore, resolve the directory part the same way
 * and turn DOT into a period. Directory and file methods each throw for the other kind of name by
 * checking for DOT, and a name that cannot be resolved yields an empty string.
 */
using System;
using System.IO;
using System.Linq;
using Logging.Shared;

namespace BrandingNS
{
    public class ProductPaths
    {
        /// <summary>
        /// Always ends in a directory separator
        /// </summary>
        public string GetDirectoryPath(ProductPathSymbolicName productPathSymbolicName)
        {
            // Stays empty if the name has an underscore but its first segment does not parse as a
            // member.
            string result = string.Empty;

            if (productPathSymbolicName == ProductPathSymbolicName.INSTALLDIR)
            {
                result = new InstallDirOrBinariesDir().GetInstallDirOrBinariesDir();
            }
            else if(productPathSymbolicName == ProductPathSymbolicName.INSTALLDIRINPROGRAMFILESX86)
            {
                result = new InstallDirOrBinariesDir().GetInstallDir_InProgramFilesX86();
            }
            else if (productPathSymbolicName == ProductPathSymbolicName.DATADIR)
            {
                // For example C:\ProgramData\QuadaVia\Password Exposure Test\ on a default Windows
                // install.
                result = $"{Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Branding.CompanyName, Branding.ProductName_WithoutCompany)}{Path.DirectorySeparatorChar}";
            }
            else if (productPathSymbolicName.ToString().Contains("_"))
            {
                var symbolicName = productPathSymbolicName.ToString();
                if(symbolicName.Contains("DOT"))
                {
                    throw new ArgumentException("ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a directory.", nameof(productPathSymbolicName));
                }

                // Only the first underscore matters here; the later ones become folder boundaries
                // in UnderscoredPathToPath.
                int firstUnderscore = symbolicName.IndexOf("_", StringComparison.OrdinalIgnoreCase);

                var root = symbolicName.Substring(0, firstUnderscore);
                var remaining = symbolicName.Substring(firstUnderscore + 1);

                if(Enum.TryParse(root, out ProductPathSymbolicName rootSymbolicName))
                {
                    // Example: DATADIR_Config_Files_Default splits into root DATADIR and remaining
                    // Config_Files_Default, giving <DATADIR>\Config\Files\Default\ with a trailing
                    // separator.
                    result = new UnderscoredPathToPath().ConvertUnderscoredPathToPath(GetDirectoryPath(rootSymbolicName), remaining);
                }
            }

            return result;
        }

        public string GetFilePath(ProductPathSymbolicName productPathSymbolicName)
        {
            string result = string.Empty;

            var symbolicName = productPathSymbolicName.ToString();

            if (!symbolicName.Contains("DOT"))
            {
                throw new ArgumentException("ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a file.", nameof(productPathSymbolicName));
            }

            // Split at the last underscore, because the directory part may itself contain
            // underscores.
            int lastUnderscore = symbolicName.LastIndexOf("_", StringComparison.OrdinalIgnoreCase);

            if (lastUnderscore >= 0)
            {
                var directoryPart = symbolicName.Substring(0, lastUnderscore);
                var fileNamePart = symbolicName.Substring(lastUnderscore + 1);

                // If the directory part is not itself a member, the result stays empty.
                if (Enum.TryParse(directoryPart, out ProductPathSymbolicName directorySymbolicName))
                {
                    var dir = GetDirectoryPath(directorySymbolicName);

                    string fileName = fileNamePart.Replace("DOT", ".");

                    // Example: DATADIR_General_domainControllerDOTtxt splits into DATADIR_General,
                    // resolved to <DATADIR>\General\, and domainController.txt, giving
                    // <DATADIR>\General\domainController.txt.
                    result = Path.Combine(dir, fileName);
                }
            }

            return result;

        }

        public string GetFileName(ProductPathSymbolicName productPathSymbolicName)
        {
            string result = string.Empty;

            var symbolicName = productPathSymbolicName.ToString();

            if (!symbolicName.Contains("DOT"))
            {
                throw new ArgumentException("ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a file.", nameof(productPathSymbolicName));
            }

            int lastUnderscore = symbolicName.LastIndexOf("_", StringComparison.OrdinalIgnoreCase);

            if(lastUnderscore >= 0)
            {
                // Takes only the part after the last underscore, so DATADIR_licenseDOTtxt gives
                // license.txt; no directory is resolved.
                result = symbolicName.Substring(lastUnderscore + 1).Replace("DOT", ".");
            }

            return result;
        }

        public string GetDirectoryName(ProductPathSymbolicName productPathSymbolicName)
        {
            string result = string.Empty;

            var symbolicName = productPathSymbolicName.ToString();

            if (symbolicName.Contains("DOT"))
            {
                throw new ArgumentException("ProductPathSymbolicName contains symbolic names for both directories and files. This method expects the symbolic name of a directory.", nameof(productPathSymbolicName));
            }

            int lastUnderscore = symbolicName.LastIndexOf("_", StringComparison.OrdinalIgnoreCase);

            if (lastUnderscore >= 0)
            {
                // Example: DATADIR_Config_Files_Default gives Default, with no path lookup.
                result = symbolicName.Substring(lastUnderscore + 1);
            }
            else
            {
                // Root names have no underscore, so the folder name comes from the resolved path;
                // the trailing separator is trimmed first so Path.GetFileName returns the last
                // folder instead of an empty string.
                result = Path.GetFileName(GetDirectoryPath(productPathSymbolicName).TrimEnd(System.IO.Path.DirectorySeparatorChar));
            }

            return result;
        }

    }
}
