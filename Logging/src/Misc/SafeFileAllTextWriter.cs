/*
 * Wraps one file path. Reads go straight to File.ReadAllText and throw on failure. Writes first go
 * to a ".tmp" file beside the target, which then either replaces the existing target or is moved
 * into place. On any write failure the error is logged, the temporary file is removed where
 * possible, and false is returned.
 */
using System;
using System.IO;
using System.Reflection;
using Logging.Api;

namespace Logging.Misc
{
    /// <summary>
    /// Reads and writes a whole text file; a write goes to a file beside it first, so a failure
    /// never leaves a half-written file behind.
    /// </summary>
    public class SafeFileAllTextWriter
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string filePath;

        public SafeFileAllTextWriter(string filePath)
        {
            this.filePath = filePath;
        }

        public string ReadAllText()
        {
            return File.ReadAllText(this.filePath);
        }

        public bool WriteAllText(string text)
        {
            string temporaryFilePath = this.filePath + ".tmp";
            try
            {
                File.WriteAllText(temporaryFilePath, text);
                // File.Replace needs an existing destination, so a first write uses Move instead.
                if (File.Exists(this.filePath))
                {
                    // A null backup name means the previous content is not kept anywhere.
                    File.Replace(temporaryFilePath, this.filePath, null);
                }
                else
                {
                    File.Move(temporaryFilePath, this.filePath);
                }

                return true;
            }
            catch (Exception exc)
            {
                Logger.Error($"Could not write '{this.filePath}'.", exc);
                try
                {
                    // A failed cleanup is ignored so the method still returns false, not an
                    // exception.
                    File.Delete(temporaryFilePath);
                }
                catch
                {
                }

                return false;
            }
        }
    }
}
