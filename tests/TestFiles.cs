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

        public static string NewTempDirectory()
        {
            string directory = Path.Combine(Path.GetTempPath(), "pet-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            return directory;
        }

        /// <summary>
        /// Starts the main app stand-in, passwordexposuretest.exe, and waits until it runs.
        /// </summary>
        public static Process StartMainApp()
        {
            var process = Process.Start(new ProcessStartInfo(Path.Combine(BinDirectory, "passwordexposuretest.exe")) { UseShellExecute = false });
            for (int i = 0; i < 100 && Process.GetProcessesByName("passwordexposuretest").Length == 0; i++)
            {
                System.Threading.Thread.Sleep(100);
            }

            return process;
        }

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
