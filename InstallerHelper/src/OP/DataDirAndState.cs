/*
 * Saves selected files from the product data directory into a backup directory before uninstall,
 * and can later copy them back or delete the backup. ExoticDirectories supplies the backup
 * directory and ProductPaths supplies each file's path. All copies and deletes go through
 * BestEffortFileManagement. Backup stores the license file and the call-home settings file under
 * their own file names, while restore brings back only the call-home settings file.
 */
using System.IO;
using System.Reflection;

using Common.FileSystem;
using Logging.Api;
using BrandingNS;

namespace InstallerHelper.OP
{
    internal class DataDirAndState
    {
        private static readonly ILogger Logger =
                LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void BeforeUninstall_BackupState()
        {
            // Clearing the directory first keeps files from an earlier backup from surviving, and
            // recreating it gives the copies below an existing target.
            string dirPath = new ExoticDirectories().GetDataDir_Backup_Dir();

            var fileMgmt = new BestEffortFileManagement();

            fileMgmt.TryDeleteDirectoryRecursive(dirPath, 10);
            Directory.CreateDirectory(dirPath);

            // A file missing from the data directory is skipped, so the backup may hold one, both
            // or neither of these files.
            CopyFromDataDirToDataBackupDir_OneFile(ProductPathSymbolicName.DATADIR_licenseDOTtxt);
            CopyFromDataDirToDataBackupDir_OneFile(ProductPathSymbolicName.DATADIR_General_callhomesettingsDOTxml);

            Logger.Debug($"<< Copied files from <DataDir> to '{dirPath}'.");
        }

        public void DeleteDataBakDir()
        {
            string dirPath = new ExoticDirectories().GetDataDir_Backup_Dir();

            if (Directory.Exists(dirPath))
            {
                var fileMgmt = new BestEffortFileManagement();

                fileMgmt.TryDeleteDirectoryRecursive(dirPath, 10);
            }
        }

        public void CopyFromDataBackupDirToDataDir()
        {
            Logger.Debug($">>");

            string dirPath = new ExoticDirectories().GetDataDir_Backup_Dir();

            // Nothing is restored when no backup directory exists, for example after
            // DeleteDataBakDir has removed it.
            if (Directory.Exists(dirPath))
            {
                // As at 18.2.2 it is an error to re-submit a failed call before seven days have passed
                CopyFromDataBackupDirToDataDir_OneFile(ProductPathSymbolicName.DATADIR_General_callhomesettingsDOTxml);

                Logger.Debug($"Copied files from '{dirPath}' to <DataDir>.");
            }

            Logger.Debug($"<<");
        }

        private void CopyFromDataDirToDataBackupDir_OneFile(ProductPathSymbolicName productPathSymbolicName)
        {
            string destinationDirPath = new ExoticDirectories().GetDataDir_Backup_Dir();

            string sourceFilePath = new ProductPaths().GetFilePath(productPathSymbolicName);

            if (File.Exists(sourceFilePath))
            {
                Logger.Information($"File '{sourceFilePath}' exists.");

                new BestEffortFileManagement().TryCopyFile
                                                (sourceFilePath, destinationFilePath: Path.Combine(destinationDirPath, Path.GetFileName(sourceFilePath)));
            }
        }

        private void CopyFromDataBackupDirToDataDir_OneFile(ProductPathSymbolicName productPathSymbolicName)
        {
            string sourceDirPath = new ExoticDirectories().GetDataDir_Backup_Dir();

            string destinationFilePath = new ProductPaths().GetFilePath(productPathSymbolicName);

            // The backup file name is taken from the destination path, which matches the name the
            // backup step used.
            string sourceFilePath = Path.Combine(sourceDirPath, Path.GetFileName(destinationFilePath));

            if (File.Exists(sourceFilePath))
            {
                Logger.Information($"File '{sourceFilePath}' exists.");

                // The data directory may have been deleted during uninstall, so its folder is
                // recreated before copying; a failure here throws to the caller.
                if (!Directory.Exists(Path.GetDirectoryName(destinationFilePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(destinationFilePath));
                    /* if it fails there is no point in trying things further.*/
                }

                new BestEffortFileManagement().TryCopyFile
                                                (sourceFilePath, destinationFilePath);
            }
        }
    }
}
