using System;
using System.IO;

namespace Logging.Shared
{
    /// <summary>
    /// The folder of this assembly, where the product's binaries sit together.
    /// </summary>
    public class DirectoryOfThisModule
    {
        /// <summary>
        /// Always ends in a directory separator, the contract of INSTALLDIR.
        /// </summary>
        public string GetDirectoryOfThisModule()
        {
            // CodeBase names the original file even when a test runner shadow-copies it.
            string modulePath = new Uri(typeof(DirectoryOfThisModule).Assembly.CodeBase).LocalPath;
            return Path.GetDirectoryName(modulePath) + Path.DirectorySeparatorChar;
        }
    }
}
