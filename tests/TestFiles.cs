using System;
using System.Diagnostics;
using System.IO;
using BrandingNS;
using Logging.Shared;

namespace Tests
{
    /// <summary>
    /// Where the tests find their data, the binaries and the log of a process.
    /// </summary>
    internal static class TestFiles
    {
        public static string BinDirectory => new DirectoryOfThisModule().GetDirectoryOfThisModule();

        public static string DataDirectory => Path.Combine(BinDirectory, "..", "data");

        public static string LogFile(string processName = null) =>
            Path.Combine(new ExoticDirectories().GetDataDir_Parent_LogsDir(), (processName ?? Process.GetCurrentProcess().ProcessName) + ".log");

        /// <summary>
        /// The lines that the action adds to the log of a process.
        /// </summary>
        public static string LogDuring(Action action, string processName = null)
        {
            string file = LogFile(processName);
            long start = File.Exists(file) ? new FileInfo(file).Length : 0;
            action();
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Seek(start, SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
