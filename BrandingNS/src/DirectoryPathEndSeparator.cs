using System;
using System.IO;

namespace BrandingNS
{
    /// <summary>
    /// Produces a directory path string without a directory separator at the end of the string
    /// </summary>
    public class DirectoryPathEndSeparator
    {
        /// <summary>
        /// Removes every trailing backslash and forward slash, so "C:\a\\" becomes "C:\a"; a root
        /// like "C:\" becomes "C:".
        /// </summary>
        public static string TrimEnd(string directoryPath)
        {
            return directoryPath.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
        }
    }
}
