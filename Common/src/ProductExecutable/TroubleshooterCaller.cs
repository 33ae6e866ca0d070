/*
 * Runs the troubleshooter executable located next to this module through cmd.exe with command-line
 * switches. Disabling verbose logging is only started and not waited for. Enabling verbose logging
 * and stopping processes wait for it to finish and log its exit status.
 */
using System.IO;
using BrandingNS;
using Common.Process;
using Logging.Shared;

namespace Common.ProductExecutable
{
    public class TroubleshooterCaller
    {
        public void DisableVerboseLog_IfTimeIntervalHasPassed()
        {
            string pathOfTroubleshooterExe = GetPathOfTroubleshooterExe();
            // The path is quoted so that a directory containing spaces stays one argument for
            // cmd.exe.
            string commandline = $@"cmd.exe /c ""{pathOfTroubleshooterExe}"" --DisableVerboseLog --IfTimeIntervalHasPassed";
            new CommandLineProcessStarter().StartCommandLineStartingWithCmdexe(commandline);
        }

        public string GetPathOfTroubleshooterExe()
        {
            return Path.Combine(
                new DirectoryOfThisModule().GetDirectoryOfThisModule(),
                ProductFileName.TroubleshooterExe);
        }

        public void EnableVerboseLog(bool doNotRestart = false)
        {
            string pathOfTroubleshooterExe = GetPathOfTroubleshooterExe();
            // The leading space separates the extra switch from --EnableVerboseLog; when false,
            // nothing is appended.
            string doNotRestart_CommandLineArg = doNotRestart ? " --DoNotRestart" : string.Empty;
            string commandline = $@"cmd.exe /c ""{pathOfTroubleshooterExe}"" --EnableVerboseLog{doNotRestart_CommandLineArg}";
            new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(commandline);
        }

        public void StopProcesses()
        {
            string pathOfTroubleshooterExe = GetPathOfTroubleshooterExe();
            string commandline = $@"cmd.exe /c ""{pathOfTroubleshooterExe}"" --StopProcesses";
            new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(commandline);
        }
    }
}
