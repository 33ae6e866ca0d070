using System;

namespace Common.Process
{
    public class ProcessKiller
    {
        public void KillProcessTree_UsingTaskkillexe(string imageName)
            /* handles more than one process with the same name */
        {
            // Quotes are removed from the name so it cannot close the quoted /IM argument early;
            // null becomes an empty name.
            string commandLine;
            //  /T  Terminates the specified process and any child processes which were started by it.
            //  /F  Specifies that processes be forcefully terminated.
            commandLine = "cmd.exe /c taskkill /IM \"" + (imageName ?? "").Replace("\"", "") + "\" /f /t";
            new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(commandLine);
        }

        /// <summary>
        /// The same forced tree kill, selected by process id instead of image name.
        /// </summary>
        public void KillProcessTree_UsingTaskkillexe(Int32 pid)
        {
            string commandLine;
            //  /T  Terminates the specified process and any child processes which were started by it.
            //  /F  Specifies that processes be forcefully terminated.
            commandLine = string.Format("cmd.exe /c taskkill /PID {0} /f /t", pid);
            new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(commandLine);
        }

        /// <summary>
        /// Ends only this process; its child processes keep running because /t is absent.
        /// </summary>
        public void KillProcess_UsingTaskkillexe(UInt32 pid) /* DWORD == UInt32 */
        {
            string commandLine;
            //  /F  Specifies that processes be forcefully terminated.
            commandLine = string.Format("cmd.exe /c taskkill /PID {0} /f", pid);
            new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe(commandLine);
        }
    }
}
