/*
 * Checks the logging setup end to end: a logged error reaches the log with level, logger type,
 * message and exception, and ProductDebug reads its flags from productdebug.xml in the binaries
 * folder.
 */
using System;
using System.IO;
using Logging.Api;
using Logging.Misc;
using Xunit;

namespace Tests
{
    public class LoggingTests
    {
        [Fact]
        public void LoggedLineReachesTheLogFileWithLevelTypeAndException()
        {
            // A new GUID makes the message unique, so a match cannot come from an earlier run.
            string mark = Guid.NewGuid().ToString();
            string log = TestFiles.LogDuring(() => LoggerFactory.GetLogger(typeof(LoggingTests)).Error(mark, new InvalidOperationException("inner")));
            Assert.Matches($"ERROR Tests.LoggingTests {mark} System.InvalidOperationException: inner", log);
        }

        [Fact]
        public void ProductDebugReadsItsFileBesideTheBinaries()
        {
            string file = Path.Combine(TestFiles.BinDirectory, "productdebug.xml");
            try
            {
                // Deleting first gives the case with no file, where a flag reads false.
                File.Delete(file);
                Assert.False(new ProductDebug().GetBool("petforcenoaddomaindetection"));

                File.WriteAllText(file, "<productdebug><petforcenoaddomaindetection>true</petforcenoaddomaindetection><petother>no</petother></productdebug>");
                Assert.True(new ProductDebug().GetBool("petforcenoaddomaindetection"));
                // Only true counts as set; other values and missing elements read false.
                Assert.False(new ProductDebug().GetBool("petother"));
                Assert.False(new ProductDebug().GetBool("petmissing"));
                // With this file present, GetIsInstallerPublicRelease returns true, though the
                // file has no element for it.
                Assert.True(new ProductDebug().GetIsInstallerPublicRelease());
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
