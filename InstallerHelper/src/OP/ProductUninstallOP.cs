/*
 * Carries out the command-line uninstall and process-stop actions. Uninstall runs under a
 * watchdog: it backs up state, stops product processes, releases the license through the call-home
 * manager, then deletes the data directory.
 */
using System.Reflection;

using Common.FileSystem;
using CallHome;
using CallHome.Repositories;
using BrandingNS;
using Common.ProductExecutable;
using Logging.Api;

namespace InstallerHelper.OP
{
    internal class ProductUninstallOP
    {
        private static readonly ILogger Logger =
                LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void ActionForCommandLineUninstall()
        {
            Logger.Debug($">>");

            // The watchdog allows 5 * 60 * 1000 = 300000 ms, five minutes, for the steps inside.
            using (var watchdog = new Watchdog_SelfKiller(countOfMillisecondsThisProcessIsAllowedToRun: 5 * 60 * 1000))
            {
                watchdog.Start();

                new DataDirAndState().BeforeUninstall_BackupState();

                StopProcesses();

                // The release must come before deleting the data directory, because it loads the
                // call-home settings file from there. A failed release is only logged, and
                // uninstall continues.
                ReleaseLicense();

                new BestEffortFileManagement().TryDeleteDirectoryRecursive(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.DATADIR), 10);

                watchdog.Stop();
            }

            Logger.Debug($"<<");
        }

        void ReleaseLicense()
        {
            CallHomeManagerState callHomeState = new CallHomeRepository(new ProductPaths().GetFilePath(ProductPathSymbolicName.DATADIR_General_callhomesettingsDOTxml)).Load();

            if (!new CallHomeManager(callHomeState).RemoveLicense())
            {
                Logger.Error($"WARNING WARNING WARNING: Uninstall Add-in web call failed.");
            }
        }

        public void StopProcesses()
        {
            Logger.Debug($">>");

            new TroubleshooterCaller().StopProcesses();

            Logger.Debug($"<<");
        }

        /// <summary>
        /// Return value: 0 is success, should be the value of ExitCode of InstallerHelper.exe
        /// </summary>
        public int ActionForCommandLineStopProductProcesses()
        {
            Logger.Debug($">>");

            new TroubleshooterCaller().StopProcesses();

            Logger.Debug($"<<");

            // Returns 0 whatever StopProcesses did, since no outcome is checked.
            return 0;
        }
    }
}
