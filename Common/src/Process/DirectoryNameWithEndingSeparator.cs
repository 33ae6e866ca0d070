/*
 * Produces directory paths that end in the platform separator, so a file name can be appended by
 * plain concatenation.
 */
using System;
using System.IO;

namespace Common.Process
{
    public class DirectoryNameWithEndingSeparator
    {
        /// <summary>
        /// "C:\app\x.exe" gives "C:\app\". For a root such as "C:\", Path.GetDirectoryName returns
        /// null, and the result is just "\".
        /// </summary>
        public string Path_GetDirectoryNameWithEndingSeparator(string path)
        {
            return Path.GetDirectoryName(path) + Path.DirectorySeparatorChar;
        }

        public string DirectoryName_EnsureHasEndingSeparator(string directory)
        {
            if (directory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return directory;
            }
            return directory + Path.DirectorySeparatorChar;
        }
    }
}
