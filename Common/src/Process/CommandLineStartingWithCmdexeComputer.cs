/*
 * Checks and splits a command line that must begin with "cmd.exe /c", and picks the text that may
 * be logged for it. CommandLineProcessStarter builds one per start call and rejects the line when
 * StartsWithCmdExeSlashC is false. It then passes GetCommandLineArguments to cmd.exe as its
 * arguments and logs GetCommandLineForLogging unless that is empty.
 */
namespace Common.Process
{
    internal class CommandLineStartingWithCmdexeComputer
    {
        private readonly string commandLineStartingWithCmdexe;
        private readonly CommandLineProcessStarterOptions commandLineProcessStarterOptions;

        public const string CmdExeSlashC = "cmd.exe /c";
        public const string CmdExe = "cmd.exe";

        public CommandLineStartingWithCmdexeComputer(string commandLineStartingWithCmdexe, CommandLineProcessStarterOptions commandLineProcessStarterOptions)
        {
            this.commandLineStartingWithCmdexe = commandLineStartingWithCmdexe;
            this.commandLineProcessStarterOptions = commandLineProcessStarterOptions;
        }

        public bool StartsWithCmdExeSlashC()
        {
            // The match is case-sensitive and allows no leading white space, so "CMD.EXE /c dir"
            // or " cmd.exe /c dir" is rejected.
            return this.commandLineStartingWithCmdexe.StartsWith(CmdExeSlashC);
        }

        public string GetCommandLineArguments()
        {
            // Cuts only "cmd.exe" and then trims leading white space. "cmd.exe /c dir" gives
            // "/c dir".
            return this.commandLineStartingWithCmdexe.Substring(CmdExe.Length).TrimStart();
        }
        
        /// <summary>
        /// Will return canned text in case logging of command with secrets should not happen.
        /// </summary>
        public string GetCommandLineForLogging()
        {
            string commandLineForLogging;
            // An empty result tells the caller to log the start with no command line at all. The
            // logging override replaces the real line only while CanLogCommandLine is true.
            if (this.commandLineProcessStarterOptions.CanLogCommandLine)
            {
                if (this.commandLineProcessStarterOptions.CommandLineStartingWithCmdexe_ForLogging != null)
                {
                    commandLineForLogging = this.commandLineProcessStarterOptions.CommandLineStartingWithCmdexe_ForLogging;
                }
                else
                {
                    commandLineForLogging = this.commandLineStartingWithCmdexe;
                }
            }
            else
            {
                commandLineForLogging = string.Empty;
            }

            return commandLineForLogging;
        }
    }
}
