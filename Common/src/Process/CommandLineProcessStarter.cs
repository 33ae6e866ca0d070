using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Logging.Api;

namespace Common.Process
{
    /// <summary>
    /// Start a command line process. Redirect output into Logging.
    /// </summary>
    public class CommandLineProcessStarter
    {
        /// <summary>
        /// The output buffers and options are instance fields that are reset on each start. So one
        /// instance captures one process at a time, and WaitForProcess returns whatever the last
        /// start on this instance collected.
        /// </summary>
        private readonly StandardStreamStyleStringToStringConversion standardStreamStyleStringToStringConversion = new StandardStreamStyleStringToStringConversion();

        private CommandLineProcessStarterOptions commandLineProcessStarterOptions;
        private StringBuilder stdoutContent = new StringBuilder();
        private StringBuilder stderrContent = new StringBuilder();

        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Starts a command line process and does not wait for it to finish.
        ///
        /// For unknown reasons, we cannot store running processes:
        /// dotnet processes started by PET kill themselves after 90 seconds if they are started by Main application.It does not matter whether a direct child-process is stored, killed or not stored.
        /// (If they are started by Windows Service, dotnet processes do not kill themselves.)
        /// Killing them after 90 seconds in all cases anyway is not desired because they just need more time to finish. For example, the mshta process that (later) also starts the managed dotnet process to display the tip needs longer than 90 seconds.
        /// </summary>
        /// <param name="commandLineStartingWithCmdexe"></param>
        public System.Diagnostics.Process StartCommandLineStartingWithCmdexe(
            string commandLineStartingWithCmdexe, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            System.Diagnostics.Process process = null;

            this.commandLineProcessStarterOptions = commandLineProcessStarterOptions;
            CommandLineStartingWithCmdexeComputer commandLineStartingWithCmdexeComputer =
                new CommandLineStartingWithCmdexeComputer(commandLineStartingWithCmdexe,
                    commandLineProcessStarterOptions);
            // Any line not starting exactly with "cmd.exe /c" throws ArgumentException.
            if (!commandLineStartingWithCmdexeComputer.StartsWithCmdExeSlashC())
            {
                throw new ArgumentException(
                    $"Command line must start with 'cmd.exe /c'. Given command line is '{commandLineStartingWithCmdexe}'.",
                    nameof(commandLineStartingWithCmdexe));
            }

            // "cmd.exe /c dir" gives "/c dir". cmd.exe itself is set as FileName below.
            string commandLineArguments = commandLineStartingWithCmdexeComputer.GetCommandLineArguments(); // Without the 'cmd.exe' part.
            string commandLineForLogging = commandLineStartingWithCmdexeComputer.GetCommandLineForLogging();

            // With CanLogCommandLine false, the log says only "Starting process." and leaves out
            // the command line.
            string logText =
                $">> Starting process" +
                    (!string.IsNullOrEmpty(commandLineForLogging)
                        ? $" with command line '{commandLineForLogging}'."
                        : ".");
            Logger.Information(logText);

            // UseShellExecute must be false for the streams to be redirected.
            ProcessStartInfo processStartInfo =
                new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,

                    FileName = "cmd.exe",
                    Arguments = commandLineArguments
                };

            // The callback runs before the redirect flags are set, so it cannot switch redirection
            // off while RedirectStandardStreams is true.
            commandLineProcessStarterOptions.Callback_OverwriteMembersOfProcessStartInfo?.Invoke(processStartInfo);
            
            // Cleared before the start so output from an earlier process on this instance is not
            // mixed in.
            stdoutContent = new StringBuilder();
            stderrContent = new StringBuilder();
            
            if (commandLineProcessStarterOptions.RedirectStandardStreams)
            {
                processStartInfo.RedirectStandardOutput = true;
                processStartInfo.RedirectStandardError = true;
            }

            process = new System.Diagnostics.Process { StartInfo = processStartInfo };
            
            if (commandLineProcessStarterOptions.RedirectStandardStreams)
            {
                // Handlers are attached before Start, and reading begins after it.
                // BeginOutputReadLine throws on a process that has not started.
                process.OutputDataReceived += OutputDataReceivedHandler;
                process.ErrorDataReceived += ErrorDataReceivedHandler;
            }
            
            process.Start();
            
            if (commandLineProcessStarterOptions.RedirectStandardStreams)
            {
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }


            // The caller owns the process and should pass it to WaitForProcess, which closes it.
            return process;
        }

        /// <summary>
        /// Starts a command line process and does not wait for it to finish.
        /// </summary>
        /// <param name="commandLineStartingWithCmdexe"></param>
        public System.Diagnostics.Process StartCommandLineStartingWithCmdexe(
            string commandLineStartingWithCmdexe)
        {
            return StartCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe, new CommandLineProcessStarterOptions());
        }

        public ResultOfWaitForProcess WaitForProcess(System.Diagnostics.Process process, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            // With redirected streams, WaitForExit without a timeout also waits until both async
            // readers reach the end of stream, so the buffers are complete here.
            process.WaitForExit();

            // Create result of running process:
            var resultOfWaitForProcess =
                new ResultOfWaitForProcess
                {
                    ExitStatus = process.ExitCode,
                    StandardOutput = this.stdoutContent.ToString(),
                    StandardError = this.stderrContent.ToString(),
                };

            // ExitCode is read above because it throws once the process is closed.
            process.Close();

            string stdContent = string.Empty;
            if (!string.IsNullOrEmpty(resultOfWaitForProcess.StandardError))
            {
                stdContent = $"STDERR '{resultOfWaitForProcess.StandardError}'.";
            }

            if (!string.IsNullOrEmpty(resultOfWaitForProcess.StandardOutput))
            {
                if (!string.IsNullOrEmpty(stdContent))
                {
                    stdContent += " ";
                }
                // Only the first 300 characters of stdout go to the log, while stderr is logged in
                // full. The returned result keeps both whole.
                string stdoutBeginningString = this.ExtractorFromString_Start(resultOfWaitForProcess.StandardOutput, 300);
                stdContent += $"STDOUT '{stdoutBeginningString}'.";
            }

            // 0 always counts as success, and the options add more codes. With null options only 0
            // succeeds. This only picks the log level; the result is returned either way.
            List<int> successExitStatuses = new List<int> { 0 };
            if (commandLineProcessStarterOptions != null)
            {
                successExitStatuses.AddRange(commandLineProcessStarterOptions.AdditionalSuccessExitStatuses);
            }

            if (successExitStatuses.Contains(resultOfWaitForProcess.ExitStatus))
            {
                Logger.Information($"Process finished and succeeded. Exit status {resultOfWaitForProcess.ExitStatus}. {stdContent}");
            }
            else
            {
                Logger.Error($"Process finished and failed. Exit status {resultOfWaitForProcess.ExitStatus}. {stdContent}");
            }

            return resultOfWaitForProcess;
        }

        /// <summary>
        /// Waits for an already started command line process.
        /// </summary>
        /// <param name="process"></param>
        /// <returns>StandardOutput has spaces in place of null character ('\0').</returns>
        public ResultOfWaitForProcess WaitForProcess(System.Diagnostics.Process process)
        {
            return this.WaitForProcess(process, new CommandLineProcessStarterOptions());
        }

        /// <summary>
        /// Starts a command line process and waits for it to finish.
        /// </summary>
        /// <param name="commandLineStartingWithCmdexe"></param>
        /// <returns>StandardOutput has spaces in place of null character ('\0').</returns>
        public ResultOfWaitForProcess RunCommandLineStartingWithCmdexe(
            string commandLineStartingWithCmdexe, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            System.Diagnostics.Process process =
                this.StartCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe, commandLineProcessStarterOptions);
            return this.WaitForProcess(process, commandLineProcessStarterOptions);
        }

        /// <summary>
        /// Starts a command line process and waits for it to finish.
        /// </summary>
        /// <param name="commandLineStartingWithCmdexe"></param>
        /// <returns>StandardOutput has spaces in place of null character ('\0').</returns>
        public ResultOfWaitForProcess RunCommandLineStartingWithCmdexe(
            string commandLineStartingWithCmdexe)
        {
            return this.RunCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe,
                new CommandLineProcessStarterOptions());
        }

        /// <summary>
        /// Starts a cmd.exe process that starts a cmd.exe child-process with given batch file content.
        /// Waits for process to finish.
        /// </summary>
        /// <param name="batchFileContent"></param>
        /// <param name="commandLineProcessStarterOptions"></param>
        /// <returns>StandardOutput has spaces in place of null character ('\0').</returns>
        public ResultOfWaitForProcess RunBatchFileContentWithCmdexe(
            string batchFileContent, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            ResultOfWaitForProcess resultOfWaitForProcess = null;
            using (TemporaryFileWithAutoDelete temporaryFileWithAutoDelete = new TemporaryFileWithAutoDelete(".bat"))
            {
                File.WriteAllText(temporaryFileWithAutoDelete.FilePath, batchFileContent);
                // The temp .bat file is deleted when the using block ends, which is after the
                // process has exited.
                string commandLineStartingWithCmdexe = $@"cmd.exe /c call ""{temporaryFileWithAutoDelete.FilePath}""";
                System.Diagnostics.Process process = this.StartCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe, commandLineProcessStarterOptions);
                resultOfWaitForProcess = this.WaitForProcess(process, commandLineProcessStarterOptions);
            }

            return resultOfWaitForProcess;
        }

        /// <summary>
        /// Starts a cmd.exe process that starts a cmd.exe child-process with given batch file content.
        /// Does not wait for process to finish.
        /// </summary>
        /// <param name="batchFileContent"></param>
        /// <param name="commandLineProcessStarterOptions"></param>
        public System.Diagnostics.Process StartBatchFileContentWithCmdexe(
            string batchFileContent, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            string tempFilePath = new TempFilePath().CreateTempFilePath(".bat");
            // Without waiting, the file cannot be removed here, so the script deletes itself at
            // its end. %~f0 expands to the full path of the batch file.
            string batchFileContent_WithDeleteOfExe = batchFileContent + Environment.NewLine +
                                                      @"del ""%~f0"" & exit" + Environment.NewLine;
            File.WriteAllText(tempFilePath, batchFileContent_WithDeleteOfExe);
            string commandLineStartingWithCmdexe = $@"cmd.exe /c ""{tempFilePath}""";
            return this.StartCommandLineStartingWithCmdexe(commandLineStartingWithCmdexe,
                commandLineProcessStarterOptions);
        }

        public ResultOfWaitForProcess RunBatchFileContentWithCmdexe(string batchFileContent)
        {
            return this.RunBatchFileContentWithCmdexe(batchFileContent, new CommandLineProcessStarterOptions());
        }

        private string ExtractorFromString_Start(string text, int count)
        {
            // 500 characters give the first 300.
            if (count >= text.Length)
            {
                return text;
            }
            return text.Substring(0, count);
        }

        private void OutputDataReceivedHandler(object sender, DataReceivedEventArgs e)
        {
            try
            {
                // Null Data marks the end of the stream and is skipped.
                if (e.Data != null)
                {
                    // Adds a line break back to each line, because the event delivers lines
                    // without one.
                    this.stdoutContent.Append(this.standardStreamStyleStringToStringConversion.StandardStreamStyleStringToString(e.Data) + Environment.NewLine);
                    if (this.commandLineProcessStarterOptions.WhenRedirectingStandardStreams_AlsoWriteToPreviousStandardStreams)
                    {
                        System.Console.Out.WriteLine(this.standardStreamStyleStringToStringConversion.StandardStreamStyleStringToString(e.Data));
                    }
                }
            }
            catch (Exception exception)
            {
                // Handlers run on thread-pool threads, where an escaping exception would end the
                // process, so it is logged instead.
                Logger.Error(exception);
            }
        }

        private void ErrorDataReceivedHandler(object sender, DataReceivedEventArgs e)
        {
            try
            {
                if (e.Data != null)
                {
                    this.stderrContent.Append(this.standardStreamStyleStringToStringConversion.StandardStreamStyleStringToString(e.Data) + Environment.NewLine);
                    if (this.commandLineProcessStarterOptions.WhenRedirectingStandardStreams_AlsoWriteToPreviousStandardStreams)
                    {
                        System.Console.Error.WriteLine(this.standardStreamStyleStringToStringConversion.StandardStreamStyleStringToString(e.Data));
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }
    }
}
