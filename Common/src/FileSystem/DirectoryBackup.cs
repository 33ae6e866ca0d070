/*
 * Copies a directory tree to a backup location by running xcopy through cmd.exe. Any existing
 * destination is first cleared with the retrying delete of BestEffortFileManagement.
 */
using System.IO;
using System.Reflection;
using Common.Process;
using Logging.Api;

namespace Common.FileSystem
{
    public class DirectoryBackup
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void BackupDirectory(string sourceDir, string destinationDir)
        {
            if (Directory.Exists(destinationDir))
            {
                new BestEffortFileManagement().TryDeleteDirectoryRecursive(destinationDir, 10);
            }
        
            // The trailing separator is trimmed, so a source such as "C:\data\" does not end in a
            // backslash just before its closing quote in the command line.
            sourceDir = sourceDir.TrimEnd(Path.DirectorySeparatorChar);
            string commandLine = $"cmd.exe /c \"xcopy \"{sourceDir}\" \"{destinationDir}\" /E /C /I /H /R /Y /J /Q\"";
            new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(commandLine, new CommandLineProcessStarterOptions()
            {
                RedirectStandardStreams = false,
            });

            Logger.Information("<< " + sourceDir + " " + destinationDir);
        }
    }
}
