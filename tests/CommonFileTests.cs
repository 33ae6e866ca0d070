/*
 * Exercises the best-effort file helpers, directory backup and the text stores against fresh
 * temporary directories, asserting both return values and the resulting files. The last test uses
 * the real data directory and removes its file in a finally block.
 */
using System.IO;
using BrandingNS;
using Common.FileSystem;
using Common.Store;
using Xunit;

namespace Tests
{
    public class CommonFileTests
    {
        private readonly BestEffortFileManagement files = new BestEffortFileManagement();

        [Fact]
        public void DeletesFilesByPatternOnlyAtTopLevel()
        {
            // Each test gets its own directory, so no test sees another's files.
            string dir = TestFiles.NewTempDirectory();
            File.WriteAllText(Path.Combine(dir, "a.log"), "a");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "b");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "c.log"), "c");

            // The pattern applies only to the top level: sub/c.log must survive, and b.txt does
            // not match.
            files.TryDeleteFilesInDirectory(dir, "*.log");

            Assert.False(File.Exists(Path.Combine(dir, "a.log")));
            Assert.True(File.Exists(Path.Combine(dir, "b.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "sub", "c.log")));
        }

        [Fact]
        public void CopiesFilesAndMovesOverAnExistingDirectory()
        {
            string dir = TestFiles.NewTempDirectory();
            string source = Path.Combine(dir, "source");
            string target = Path.Combine(dir, "target");
            Directory.CreateDirectory(source);
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(source, "new.txt"), "new");
            File.WriteAllText(Path.Combine(target, "old.txt"), "old");

            Assert.True(files.TryCopyFile(Path.Combine(source, "new.txt"), Path.Combine(dir, "copy.txt")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "copy.txt")));
            // A missing source gives false instead of an exception, and copy.txt keeps its earlier
            // content.
            Assert.False(files.TryCopyFile(Path.Combine(source, "missing.txt"), Path.Combine(dir, "copy.txt")));

            // Moving onto an existing directory replaces it: old.txt must be gone afterwards, not
            // merged with new.txt.
            files.TryMoveDirectory(source, target);
            Assert.False(Directory.Exists(source));
            Assert.True(File.Exists(Path.Combine(target, "new.txt")));
            Assert.False(File.Exists(Path.Combine(target, "old.txt")));
        }

        [Fact]
        public void DeletingAMissingFileIsTrue()
        {
            // A file that is already absent counts as successfully deleted.
            Assert.True(files.TryDeleteFile(Path.Combine(TestFiles.NewTempDirectory(), "missing.txt")));
        }

        [Fact]
        public void DirectoryBackupCopiesTheTree()
        {
            string dir = TestFiles.NewTempDirectory();
            string source = Path.Combine(dir, "data dir");
            Directory.CreateDirectory(Path.Combine(source, "General"));
            File.WriteAllText(Path.Combine(source, "General", "settings.xml"), "<x/>");
            File.WriteAllText(Path.Combine(source, "license.txt"), "key");
            string backup = Path.Combine(dir, "data dir.bak");

            // The source is passed with a trailing separator and the backup path without one. The
            // backup must then hold both the nested and the top-level files.
            new DirectoryBackup().BackupDirectory(source + Path.DirectorySeparatorChar, backup);

            Assert.Equal("<x/>", File.ReadAllText(Path.Combine(backup, "General", "settings.xml")));
            Assert.Equal("key", File.ReadAllText(Path.Combine(backup, "license.txt")));
        }

        [Fact]
        public void StoresWriteReadBackAndEmptyTextDeletes()
        {
            string dir = TestFiles.NewTempDirectory();
            var store = new StoreInDataDir(dir, ProductPathSymbolicName.DATADIR_proxyDOTtxt);
            // A store whose file does not exist yet reads as empty.
            Assert.Equal(string.Empty, store.ReadString());
            Assert.True(store.WriteString("proxy:8080"));
            // The store maps DATADIR_proxyDOTtxt to proxy.txt inside the given directory.
            Assert.Equal("proxy:8080", File.ReadAllText(Path.Combine(dir, "proxy.txt")));
            Assert.True(store.WriteString("proxy:3128"));
            Assert.Equal("proxy:3128", store.ReadString());
            // Writing empty text deletes the file instead of leaving an empty one.
            Assert.True(store.WriteString(string.Empty));
            Assert.False(File.Exists(Path.Combine(dir, "proxy.txt")));

            string filePath = Path.Combine(dir, "nested", "file.txt");
            // The nested folder does not exist, so Write must create it.
            var textFile = new StoreInTextFile(filePath);
            Assert.True(textFile.Write("content"));
            Assert.Equal("content", new StoreInTextFile(filePath).Read());
            Assert.Equal(string.Empty, new StoreInTextFile(Path.Combine(dir, "missing.txt")).Read());
        }

        [Fact]
        public void OptionalVulnerabilitiesRoundTripThroughTheDataDirectory()
        {
            // This store writes into the real data directory, so the finally block deletes its
            // file to leave the machine as it was.
            var store = new OptionalVulnerabilitiesSettingStore();
            string file = new ProductPaths().GetFilePath(ProductPathSymbolicName.DATADIR_ignorevulnerabilitiesDOTtxt);
            try
            {
                store.Write(new OptionalVulnerabilitiesSetting { Vulnerabilities = { "V1", "V2" } });
                Assert.True(File.Exists(file));
                Assert.Equal(new[] { "V1", "V2" }, store.Read().Vulnerabilities);

                // An empty setting removes the file, and reading with no file gives an empty list.
                store.Write(new OptionalVulnerabilitiesSetting());
                Assert.False(File.Exists(file));
                Assert.Empty(store.Read().Vulnerabilities);
            }
            finally
            {
                // File.Delete does not throw when the file is already gone.
                File.Delete(file);
            }
        }
    }
}
