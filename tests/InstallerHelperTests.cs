/*
 * Runs the built InstallerHelper.exe under mono with various switches and checks its exit code,
 * its log and its effect on the product's files; it also drives the licence release and the domain
 * detection classes directly. Run captures the helper's log through LogDuring under the
 * InstallerHelper name. PointLicenceServer writes the product override ini so that licence calls
 * go to a local port, either served by a python script from the stubs folder or left closed.
 * StopLicenceServer must follow it to delete the ini and end the server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BrandingNS;
using CallHome;
using InstallerHelper.OP;
using Xunit;

namespace Tests
{
    public class InstallerHelperTests
    {
        private static int Run(string arguments, out string log)
        {
            // Set inside the delegate; -1 is left only when the delegate fails before reading
            // ExitCode.
            int exitCode = -1;
            log = TestFiles.LogDuring(() =>
            {
                var process = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(TestFiles.BinDirectory, "InstallerHelper.exe")}\" {arguments}") { UseShellExecute = false });
                // Two minutes bound the run, so a helper that hangs fails the fact instead of
                // blocking it.
                Assert.True(process.WaitForExit(120000));
                exitCode = process.ExitCode;
            }, "InstallerHelper");
            return exitCode;
        }

        private static int FreePort()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped at once so the server
            // script can bind the same number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Points the override ini at the licence server stand-in, or at a closed port.
        /// </summary>
        private static Process PointLicenceServer(bool running)
        {
            int port = FreePort();
            // The ini gets only the base URI key, pointing at loopback on the chosen port.
            File.WriteAllText(new ExoticFiles().GetProductOverrideIniFilePath(), $"NonAutoupdate_BaseUri=http://127.0.0.1:{port}{Environment.NewLine}");
            if (!running)
            {
                return null;
            }

            var server = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(TestFiles.BinDirectory, "..", "..", "stubs", "licence-server")}\" {port}") { UseShellExecute = false, RedirectStandardOutput = true });
            // The script's first output line must start with 'listening', which also holds the
            // fact until the server is ready.
            Assert.StartsWith("listening", server.StandardOutput.ReadLine());
            return server;
        }

        private static void StopLicenceServer(Process server)
        {
            File.Delete(new ExoticFiles().GetProductOverrideIniFilePath());
            // server is null when no server was started, hence the null-conditional call.
            server?.Kill();
        }

        [Fact]
        public void NoSwitchLogsThatThereAreNoArguments()
        {
            // With no arguments the helper still exits 0 and only logs that.
            Assert.Equal(0, Run(string.Empty, out string log));
            Assert.Contains("The program command line has zero arguments.", log);
        }

        [Fact]
        public void UpdateX86FilesOnlyLogsOnA64BitOs()
        {
            // On a 64-bit OS the switch only logs and exits 0.
            Assert.Equal(0, Run("--UpdateX86Files", out string log));
            Assert.Contains("This is a 64 bit OS.", log);
        }

        [Fact]
        public void StopProductProcessesEndsTheMainApp()
        {
            var mainApp = TestFiles.StartMainApp();
            // The helper ends the running main app and logs the stop.
            Assert.Equal(0, Run("--StopProductProcesses", out string log));
            Assert.True(mainApp.WaitForExit(10000));
            Assert.Contains("Stopping the processes of the product.", log);
        }

        [Fact]
        public void UninstallBacksUpStateReleasesLicenceAndDeletesTheDataDirectory()
        {
            var paths = new ProductPaths();
            string license = paths.GetFilePath(ProductPathSymbolicName.DATADIR_licenseDOTtxt);
            string callHome = paths.GetFilePath(ProductPathSymbolicName.DATADIR_General_callhomesettingsDOTxml);
            // The data directory may not exist yet; creating it lets both files be written.
            Directory.CreateDirectory(Path.GetDirectoryName(callHome));
            File.WriteAllText(license, "licence");
            // The call-home state carries the licence key that the uninstall must send to the
            // server.
            File.WriteAllText(callHome, "<CallHomeManagerState><LicenseKey>KEY-1</LicenseKey></CallHomeManagerState>");
            var server = PointLicenceServer(running: true);
            try
            {
                // Uninstall exits 0 even though the server refuses the release; the refusal is
                // logged along with a warning.
                Assert.Equal(0, Run("--Uninstall", out string log));

                // Both files are in the backup directory, and the data directory itself is gone.
                string backup = new ExoticDirectories().GetDataDir_Backup_Dir();
                Assert.Equal("licence", File.ReadAllText(Path.Combine(backup, "license.txt")));
                Assert.True(File.Exists(Path.Combine(backup, "callhomesettings.xml")));
                Assert.False(Directory.Exists(paths.GetDirectoryPath(ProductPathSymbolicName.DATADIR)));
                Assert.Contains("refused the licence release with 403", log);
                Assert.Contains("WARNING WARNING WARNING: Uninstall Add-in web call failed.", log);
            }
            finally
            {
                StopLicenceServer(server);
            }

            // Read after StopLicenceServer: the server's output must show the JSON body with the
            // licence key it received.
            Assert.Contains("\"licenseKey\":\"KEY-1\"", server.StandardOutput.ReadToEnd());
        }

        [Theory]
        [InlineData("--WindowsService_Data1 secret-pw")]
        [InlineData("--WindowsService_Data1 \"secret pw\"")]
        [InlineData("--WindowsService_Data1 '\"secret-pw\"'")]
        [InlineData("--ApiToken secret-token --LicenseString secret-licence")]
        public void SecretsNeverReachTheLog(string secrets)
        {
            Assert.Equal(0, Run("--UpdateX86Files " + secrets, out string log));
            // Split(' ')[0] is the first secret switch, which must be logged with *** in place of
            // its value; no quoting of the value may let any of it through.
            Assert.Contains(secrets.Split(' ')[0] + " ***", log);
            Assert.DoesNotContain("secret", log);
        }

        [Fact]
        public void RemoveLicenseIsFalseWhenRefusedOrWhenNothingAnswers()
        {
            var state = new CallHomeManagerState { LicenseKey = "KEY-2" };
            // Both a refusing server and a closed port make RemoveLicense return false; each case
            // logs its own message.
            foreach (bool running in new[] { true, false })
            {
                var server = PointLicenceServer(running);
                try
                {
                    string log = TestFiles.LogDuring(() => Assert.False(new CallHomeManager(state).RemoveLicense()));
                    Assert.Contains(running ? "refused the licence release with 403" : "The licence release at", log);
                }
                finally
                {
                    StopLicenceServer(server);
                }
            }
        }

        [Fact]
        public void DomainDetectionIsForcedByProductDebug()
        {
            string file = Path.Combine(TestFiles.BinDirectory, "productdebug.xml");
            try
            {
                // Without productdebug.xml the user counts as no domain member; the
                // petforcenoaddomaindetection flag set to true makes the check return true.
                Assert.False(new ADDomainDetection().IsCurrentUserMemberOfADDomainToWhichThisComputerIsJoined());
                File.WriteAllText(file, "<productdebug><petforcenoaddomaindetection>true</petforcenoaddomaindetection></productdebug>");
                Assert.True(new ADDomainDetection().IsCurrentUserMemberOfADDomainToWhichThisComputerIsJoined());
            }
            finally
            {
                // Deleted in finally so the flag does not reach other facts that read
                // productdebug.xml.
                File.Delete(file);
            }
        }

        [Fact]
        public void SetRightFailsForAnUnknownAccountAndSucceedsForThisUser()
        {
            // SetRight returns false for an account name that cannot be resolved, and true when
            // granting SeServiceLogonRight to the current user.
            Assert.False(new WindowsLsaAccountRights().SetRight("no-such-account-4711", "SeServiceLogonRight"));
            Assert.True(new WindowsLsaAccountRights().SetRight(Environment.UserName, "SeServiceLogonRight"));
        }
    }
}
