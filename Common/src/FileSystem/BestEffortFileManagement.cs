/*
 * Performs file and directory operations that log failures instead of throwing, so callers can
 * clean up, copy or move without handling I/O errors. A missing source counts as nothing to do. A
 * whole-directory delete retries once a second for a bounded time. A file that cannot be deleted
 * is renamed aside. Copying and moving are built on these methods. Messages tagged
 * [AcknowledgedException] mark exceptions that are expected and swallowed.
 */
using Common.Process;
using Logging.Api;
using Logging.OP;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Common.FileSystem
{
    public class BestEffortFileManagement
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Deletes only the files directly in directoryPath that match glob, the EnumerateFiles
        /// search pattern; subdirectories are left alone. A file that fails is logged and skipped,
        /// so the rest are still tried. An error from the enumeration itself ends the loop with one
        /// log entry.
        /// </summary>
        public void TryDeleteFilesInDirectory(string directoryPath, string glob)
        {
            if (!Directory.Exists(directoryPath))
            {
                return;
            }

            try
            {
                IEnumerable<string> files = Directory.EnumerateFiles(directoryPath, glob);
                foreach (string filePath in files)
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch (Exception exc)
                    {
                        Logger.Information("[AcknowledgedException] File.Delete '" + filePath + "' failed. " + exc.Message + ".");
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Information("[AcknowledgedException] " + exc.Message + ".");
            }
        }

        /// <summary>
        /// Copies the files that match glob from the top level of the source directory into the
        /// destination. The destination is created first if needed. Files with the same name are
        /// overwritten.
        /// </summary>
        public void TryCopyFilesInDirectoryRecursive(string sourceDirectoryPath, string glob, string destinationDirectoryPath)
        {
            if (!Directory.Exists(sourceDirectoryPath))
            {
                return;
            }

            try
            {
                if (!Directory.Exists(destinationDirectoryPath))
                {
                    Directory.CreateDirectory(destinationDirectoryPath);
                }

                IEnumerable<string> srcFiles = System.IO.Directory.EnumerateFiles(sourceDirectoryPath, glob);
                foreach (string sourceFilePath in srcFiles)
                {
                    // TryCopyFile logs its own failures, so one failed file does not stop the
                    // rest.
                    TryCopyFile(sourceFilePath, Path.Combine(destinationDirectoryPath, Path.GetFileName(sourceFilePath)));
                }
            }   
            catch (Exception exc)
            {
                Logger.Information("[AcknowledgedException] " + exc.Message + ".");
            }
        }

        /// <summary>
        /// Returns at once if the directory is missing. After a failed first attempt, it retries
        /// for up to timeSpanToRetryDeletingInSeconds; zero or a negative value means no retries. A
        /// failure that outlasts the retries is not reported to the caller.
        /// </summary>
        public void TryDeleteDirectoryRecursive(string directoryPath, int timeSpanToRetryDeletingInSeconds = 10)
        {
            Logger.Debug(">> '" + directoryPath + "'");

            // A trailing separator is removed, so "C:\dir\" and "C:\dir" give the same path in the
            // existence check and in the handle.exe command line.
            directoryPath = directoryPath.TrimEnd(Path.DirectorySeparatorChar);

            if (!Directory.Exists(directoryPath))
            {
                return;
            }

            bool operation_isOk = false;
            try
            {
                Directory.Delete(directoryPath, true);
                operation_isOk = true;
            }
            catch (Exception exc)
            {
                // If handle.exe exists at this fixed path, it is run on the directory. Its result
                // is logged as a warning beside the delete error. Without the file, only the
                // exception message is logged.
                string handleExeFilePath = @"c:\temp\bin\SysinternalsSuite\handle.exe";
                if (File.Exists(handleExeFilePath))
                {
                    string commandLine = "cmd.exe /c \"" + handleExeFilePath + " -nobanner -a \"" + directoryPath + "\"\"";
                    ResultOfWaitForProcess result = new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(commandLine);
                    Logger.Warning("Could not delete recursively directory '" + directoryPath + "'. Exception '" + exc.Message + "'. handle.exe returned '" + ToStringConverter.ToStringForLogging(result) + "'.");
                }
                
                Logger.Information("[AcknowledgedException] " + exc.Message + ".");
            }
            if ((!operation_isOk) && (timeSpanToRetryDeletingInSeconds > 0))
            {
                System.DateTime began = System.DateTime.Now;
                // Each pass sleeps 1 s and then tries again, until a delete succeeds or the time
                // span has passed. With the default of 10 s, that is about ten more attempts.
                // Exceptions inside the loop are dropped without logging.
                while ((!operation_isOk)
                    && 
                    ( (System.DateTime.Now - began).TotalMilliseconds < timeSpanToRetryDeletingInSeconds *1000) )
                {
                    System.Threading.Thread.Sleep(1000);
                    try
                    {
                        Directory.Delete(directoryPath, true);
                        operation_isOk = true;
                    }
                    catch
                    {
                    }
                }
            }

            Logger.Debug("<< '" + directoryPath + "'");
        }

        public void TryMoveDirectory(string sourceDirName, string destDirName)
        {
            // The destination is cleared first, with up to 10 s of retries, because Directory.Move
            // throws when destDirName already exists.
            TryDeleteDirectoryRecursive(destDirName, 10);
            try
            {
                Directory.Move(sourceDirName, destDirName);
            }
            catch (Exception exc)
            {
                Logger.Information("[AcknowledgedException] " + exc.Message + ".");
            }
        }

        /// <summary>
        /// Returns true only when File.Copy returns without throwing. An existing destination file
        /// is overwritten.
        /// </summary>
        public bool TryCopyFile(string sourceFilePath, string destinationFilePath)
        {
            bool operation_isOk = false;
            try
            {
                File.Copy(sourceFilePath, destinationFilePath, overwrite: true);
                operation_isOk = true;
            }
            catch (Exception exc)
            {
                Logger.Information("[AcknowledgedException] sourceFileName '" + sourceFilePath + "' destFilePath '" + destinationFilePath + "' " + exc.Message + ".");
            }
            return operation_isOk;
        }

        /// <summary>
        /// Logged because it might indicate antivirus interference.
        /// </summary>
        public bool TryCopyFile_Logged(string sourceFilePath, string destinationFilePath)
        {
            bool operation_isOk = TryCopyFile(sourceFilePath, destinationFilePath);
            Logger.Debug($"<< sourceFilePath '{sourceFilePath}' destinationFilePath '{destinationFilePath} result {operation_isOk}.");
            return operation_isOk;
        }

        /// <summary>
        /// Returns true when the file is absent at the end, including when it never existed. If the
        /// delete throws, the file is renamed with "_" appended, so "a.log" becomes "a.log_".
        /// Because the result is read from File.Exists afterwards, a successful rename also counts
        /// as success.
        /// </summary>
        public bool TryDeleteFile(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return true;
            }

            try
            {
                File.Delete(filePath);
            }
            catch (Exception exc)
            {
                Logger.Information("[AcknowledgedException] File.Delete '" + filePath + "' failed. " + exc.Message + ".");
                // Try to move file (append underscore to filename). 
                // Perhaps deleting failed because of antivirus scanning which keeps the file locked.
                try
                {
                    File.Move(filePath, filePath + "_");
                }
                catch (Exception exc_2)
                {
                    Logger.Information("[AcknowledgedException] File.Move '" + filePath + "' '" + filePath + "_' failed. " + exc_2.Message + ".");
                }
            }
            
            return !File.Exists(filePath);
        }
    }
}
