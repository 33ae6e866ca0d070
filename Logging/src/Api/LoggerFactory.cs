/*
 * Hands out file loggers: GetLogger builds a new FileLogger for each caller type, and every level
 * method funnels into Write. Write formats one line with timestamp, level, type name, message and
 * optional exception text. It then appends that line to a per-process log file under a lock shared
 * by all loggers in the process. The log folder and the process name are resolved again on every
 * write.
 */
using System;
using System.Diagnostics;
using System.IO;
using BrandingNS;

namespace Logging.Api
{
    public class LoggerFactory
    {
        public static ILogger GetLogger(Type type)
        {
            return new FileLogger(type);
        }

        /// <summary>
        /// Appends to "&lt;process name&gt;.log" in the company level Logs folder.
        /// </summary>
        private class FileLogger : ILogger
        {
            /// <summary>
            /// Static, so all FileLogger instances in this process serialise their appends. Other
            /// processes are not coordinated by it, which is why the file is named per process.
            /// </summary>
            private static readonly object FileLock = new object();
            private readonly Type type;

            public FileLogger(Type type)
            {
                this.type = type;
            }

            public void Debug(string message) => this.Write("DEBUG", message, null);
            public void Information(string message) => this.Write("INFO", message, null);
            public void Warning(string message) => this.Write("WARN", message, null);
            public void Error(string message) => this.Write("ERROR", message, null);
            public void Error(Exception exception) => this.Write("ERROR", string.Empty, exception);
            public void Error(string message, Exception exception) => this.Write("ERROR", message, exception);

            private void Write(string level, string message, Exception exception)
            {
                try
                {
                    string directory = new ExoticDirectories().GetDataDir_Parent_LogsDir();
                    string processName;
                    // The Process object is disposed as soon as its name is read.
                    using (var process = Process.GetCurrentProcess())
                    {
                        processName = process.ProcessName;
                    }

                    // Timestamps are local time to the millisecond. The exception, when present,
                    // follows after a space in its full ToString form, stack trace included.
                    // Error(Exception) leaves the message empty.
                    string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {this.type?.FullName} {message}"
                        + (exception == null ? string.Empty : $" {exception}") + Environment.NewLine;
                    lock (FileLock)
                    {
                        // Does nothing when the folder exists, so the first write creates it.
                        Directory.CreateDirectory(directory);
                        File.AppendAllText(Path.Combine(directory, processName + ".log"), line);
                    }
                }
                catch
                {
                    // Logging must never break the caller.
                }
            }
        }
    }
}
