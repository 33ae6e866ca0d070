using System.Diagnostics;
using System.Reflection;
using BrandingNS;
using Common.Process;
using Logging.Api;

namespace Common.ProductExecutable
{
    public class MainAppClient
    {
        /// <summary>
        /// First asks the app to close through its main window. If the process still runs at the
        /// second check, taskkill kills it together with its child processes.
        /// </summary>
        public void KillProcess()
        {
            if (new ProcessExistsComputer().ExistsProcess(ProductFileName.MainAppExe))
            {
                new WindowsGuiApp_GentleCloser().TryCloseApp(ProductFileName.MainAppExe);
            }

            if (new ProcessExistsComputer().ExistsProcess(ProductFileName.MainAppExe))
            {
                new ProcessKiller().KillProcessTree_UsingTaskkillexe(ProductFileName.MainAppExe);
            }
        }
    }

    // Because no command line exists to kill GUI application nicely (when other means fail):
    public class WindowsGuiApp_GentleCloser
    {
        public void TryCloseApp(string process_FileName)
        {
            try
            {
                // GetProcessesByName takes the name without ".exe".
                foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(process_FileName)))
                {
                    Logger.Information($"Closing process {process.Id}.");
                    // Returns false when there is no main window. It only posts a close request,
                    // so the app is given 30 seconds to close before the caller checks again.
                    bool closeRequestPosted = process.CloseMainWindow();
                    if (closeRequestPosted)
                    {
                        process.WaitForExit(30 * 1000);
                    }
                    // Close frees this handle only. It does not end the process.
                    process.Close();
                    Logger.Information($"Done closing process. Result of close {closeRequestPosted}.");
                }
            }
            catch (System.Exception e)
            {
                Logger.Error(e);
                // Swallow it.
            }
        }

        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
