/*
 * Builds the path of the product override INI file, which sits in the install directory's parent,
 * named with the short product prefix.
 */
using System.IO;

namespace BrandingNS
{
    public class ExoticFiles
    {
        public string GetProductOverrideIniFilePath()
        {
            var directory = new ExoticDirectories().GetInstallDir_Parent_Dir();
            return Path.Combine(directory, Branding.ProductName_TwoLetterShort + ProductFileName.ProductOverrideIni);
        }
    }
}
