/*
 * Runs cmd.exe command lines and batch content through CommandLineProcessStarter and checks exit
 * status, captured standard output and what reaches the log. Further facts check the helpers that
 * end processes by id, by name and through the troubleshooter beside the module. Facts that look
 * at the log wrap the call in TestFiles.LogDuring and search the returned text.
 */
using System;
using System.Diagnostics;
using System.IO;
using Common.Process;
using Common.ProductExecutable;
using Xunit;

namespace Tests
{
    public class CommonProcessTests
    {
        [Fact]
        public void RunsCommandLineAndCapturesOutputAndExitStatus()
        {
            var result = new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe("cmd.exe /c echo hello world");
            Assert.Equal(0, result.ExitStatus);
            // Standard output is captured whole, including the line end that echo writes.
            Assert.Equal("hello world" + Environment.NewLine, result.StandardOutput);

            // A nonzero exit is returned, not thrown, and the failure is logged with its status.
            string log = TestFiles.LogDuring(() => Assert.Equal(1, new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe("cmd.exe /c false").ExitStatus));
            Assert.Contains("Process finished and failed. Exit status 1.", log);
        }

        [Fact]
        public void RunsBatchFileContent()
        {
            // Batch content is passed as text; '@echo off' keeps cmd from echoing the commands, so
            // only the echoed line is captured.
            var result = new CommandLineProcessStarter().RunBatchFileContentWithCmdexe("@echo off" + Environment.NewLine + "echo from batch");
            Assert.Equal(0, result.ExitStatus);
            Assert.Equal("from batch" + Environment.NewLine, result.StandardOutput);
        }

        [Fact]
        public void StartedBatchFileContentRuns()
        {
            string marker = Path.Combine(TestFiles.NewTempDirectory(), "marker.txt");
            File.WriteAllText(marker, "x");
            var starter = new CommandLineProcessStarter();
            // Start returns without waiting; WaitForProcess gives the result, and only after it is
            // the marker's deletion checked.
            var process = starter.StartBatchFileContentWithCmdexe($"del \"{marker}\"", new CommandLineProcessStarterOptions());
            Assert.Equal(0, starter.WaitForProcess(process).ExitStatus);
            Assert.False(File.Exists(marker));
        }

        [Fact]
        public void RefusesLineNotStartingWithCmdexe()
        {
            // The line must begin with exactly 'cmd.exe'; the check is case sensitive, so the
            // upper-case form is refused as well.
            Assert.Throws<ArgumentException>(() => new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe("echo hello"));
            Assert.Throws<ArgumentException>(() => new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe("CMD.EXE /c echo hello"));
        }

        [Fact]
        public void CommandLineThatMayNotBeLoggedStaysOutOfTheLog()
        {
            // With CanLogCommandLine false, neither the real line nor the ForLogging text appears
            // in the log; only the start notice does.
            var options = new CommandLineProcessStarterOptions { CanLogCommandLine = false, CommandLineStartingWithCmdexe_ForLogging = "cmd.exe /c true ***" };
            string log = TestFiles.LogDuring(() => new CommandLineProcessStarter().RunCommandLineStartingWithCmdexe("cmd.exe /c true secret-4711", options));
            Assert.Contains(">> Starting process.", log);
            Assert.DoesNotContain("secret-4711", log);
            Assert.DoesNotContain("***", log);
        }

        [Fact]
        public void ProcessKillerEndsProcessById()
        {
            var process = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false });
            // taskkill is called with the process id; the ten-second wait bounds how long the
            // process may take to end.
            new ProcessKiller().KillProcessTree_UsingTaskkillexe(process.Id);
            Assert.True(process.WaitForExit(10000));
        }

        [Fact]
        public void MainAppClientKillsRunningMainApp()
        {
            var process = TestFiles.StartMainApp();
            Assert.True(new ProcessExistsComputer().ExistsProcess("passwordexposuretest.exe"));
            // KillProcess ends the running main app; the later check confirms no process of that
            // name is left.
            new MainAppClient().KillProcess();
            Assert.True(process.WaitForExit(10000));
            Assert.False(new ProcessExistsComputer().ExistsProcess("passwordexposuretest.exe"));
        }

        [Fact]
        public void TroubleshooterBesideTheModuleStopsTheProductsProcesses()
        {
            var process = TestFiles.StartMainApp();
            // StopProcesses runs the troubleshooter beside the module with the --StopProcesses
            // switch, as the logged command line shows.
            string log = TestFiles.LogDuring(() => new TroubleshooterCaller().StopProcesses());
            Assert.True(process.WaitForExit(10000));
            Assert.Contains("pettroubleshooter.exe\" --StopProcesses", log);
            Assert.Contains("Stopping the processes of the product.", log);
        }
    }
}
