/*
 * Checks how ProductPaths and the related directory helpers resolve product locations. Directory
 * paths end with a separator and file paths are joined directly after them. Asking for a file name
 * as a directory, or the reverse, throws ArgumentException. The install directory is this module's
 * folder, the override ini sits in its parent, and the backup directory is a ".bak" sibling of the
 * data directory.
 */
using System;
using System.IO;
using BrandingNS;
using Logging.Shared;
using Xunit;

namespace Tests
{
    public class BrandingTests
    {
        private static readonly char Sep = Path.DirectorySeparatorChar;
        private readonly ProductPaths paths = new ProductPaths();

        [Fact]
        public void ResolvesNestedDirectoriesAndFilesUnderTheDataDirectory()
        {
            string dataDir = paths.GetDirectoryPath(ProductPathSymbolicName.DATADIR);
            // Because the data directory ends with a separator, child paths below are plain
            // concatenations.
            Assert.EndsWith($"{Sep}QuadaVia{Sep}Password Exposure Test{Sep}", dataDir);
            Assert.Equal($"{dataDir}Config{Sep}Files{Sep}Default{Sep}", paths.GetDirectoryPath(ProductPathSymbolicName.DATADIR_Config_Files_Default));
            Assert.Equal($"{dataDir}General{Sep}domainController.txt", paths.GetFilePath(ProductPathSymbolicName.DATADIR_General_domainControllerDOTtxt));
        }

        [Fact]
        public void NamesComeFromTheSymbolicNameOrTheResolvedRoot()
        {
            Assert.Equal("license.txt", paths.GetFileName(ProductPathSymbolicName.DATADIR_licenseDOTtxt));
            Assert.Equal("Password Exposure Test", paths.GetDirectoryName(ProductPathSymbolicName.DATADIR));
            Assert.Equal("Default", paths.GetDirectoryName(ProductPathSymbolicName.DATADIR_Config_Files_Default));
        }

        [Fact]
        public void FileAndDirectoryNamesAreNotMixedUp()
        {
            // The license file and the General directory each resolve only through the method for
            // their own kind.
            Assert.Throws<ArgumentException>(() => paths.GetDirectoryPath(ProductPathSymbolicName.DATADIR_licenseDOTtxt));
            Assert.Throws<ArgumentException>(() => paths.GetFilePath(ProductPathSymbolicName.DATADIR_General));
        }

        [Fact]
        public void InstallDirectoryIsThisModulesFolderAndOverrideIniSitsAboveIt()
        {
            string installDir = paths.GetDirectoryPath(ProductPathSymbolicName.INSTALLDIR);
            Assert.Equal(new DirectoryOfThisModule().GetDirectoryOfThisModule(), installDir);
            // The install directory is confirmed by finding BrandingNS.dll inside it.
            Assert.True(File.Exists(installDir + "BrandingNS.dll"));

            // The trailing separator is trimmed first, since otherwise GetParent would return the
            // install directory itself.
            string parent = Directory.GetParent(installDir.TrimEnd(Sep)).FullName + Sep;
            Assert.Equal(parent, new ExoticDirectories().GetInstallDir_Parent_Dir());
            Assert.Equal(parent + "petProductOverride.ini", new ExoticFiles().GetProductOverrideIniFilePath());
        }

        [Fact]
        public void BackupDirectoryIsTheDataDirectorysBakSibling()
        {
            string dataDir = paths.GetDirectoryPath(ProductPathSymbolicName.DATADIR);
            // The backup path carries no trailing separator, unlike the data directory.
            Assert.Equal(dataDir.TrimEnd(Sep) + ".bak", new ExoticDirectories().GetDataDir_Backup_Dir());
        }
    }
}
