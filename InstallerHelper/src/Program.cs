/*
 * Entry point of a console helper that the installer runs with one action option. Main hides the
 * console unless asked not to, logs the command line with secrets masked, and lets Run pick the
 * action. The first matching branch in Run decides the process exit code, 0 for success and 1 for
 * a general error.
 */
using Common.Console;
using Logging.Api;
using System;
using System.Reflection;

namespace InstallerHelper
{
  //---------------------------------------------------------------------------
  internal class Program
  {
    //-------------------------------------------------------------------------
    [STAThread]
    public static int Main(string[] args)
    {
      // Starts as the error code, so any exception before Run returns leaves the process exiting
      // with 1.
      int exitCode = ExitCode_GeneralError;

      try
      {
        // Declared outside the inner try so the closing log line can use it; it stays empty if the
        // failure came before masking.
        string commandLineForLogging = string.Empty;
        try
        {
          Logger.Debug(">>");

          if (!System.Environment.CommandLine.Contains("--AllowConsoleWindow"))
          {
            ConsoleWindowHider consoleWindowHider = new ConsoleWindowHider();
            consoleWindowHider.HideConsoleWindow();
          }

          CommandLineOfProgram commandLine = new CommandLineOfProgram(System.Environment.CommandLine);
          commandLineForLogging = commandLine.GetCommandLineForLogging();
          Logger.Information("'" + commandLineForLogging + "'");

          Program program = new Program();
          exitCode = program.Run();
        }
        catch (Exception exception)
        {
          // Also written to the console, which is hidden unless --AllowConsoleWindow was given.
          Console.WriteLine(exception);

          Logger.Error("Unhandled exception.", exception);
        }

        // If this final log call throws, the empty outer catch below swallows it and the exit code
        // already chosen is still returned.
        Logger.Information(String.Format("<< '{0}' result {1}", commandLineForLogging, exitCode));
      }
      catch (Exception)
      {
      }

      return exitCode;
    }
    //-------------------------------------------------------------------------
    private int Run()
    {
      // The zero-argument branch, and a command line matching none of the options, leave this at
      // success.
      int actionResult = ExitCode_Success;
      CommandLineOfProgram commandLine = new CommandLineOfProgram(Environment.CommandLine);
      // Branch order matters: a command line carrying both --UpdateX86Files and
      // --StopProductProcesses runs only the x86 update.
      if (commandLine.HasZeroArguments())
      {
        // It seems to happen when the user double clicks the EXE file.
        Logger.Information("The program command line has zero arguments. Possible reason: the user has started this process by double clicking in the file manager. We do not support running this process without command line arguments.");
      }
      else if (Environment.CommandLine.Contains("--UpdateX86Files"))
      {
        ActionForCommandLineArgument actionForCommandLineArgument = new ActionForCommandLineArgument();
        actionResult = actionForCommandLineArgument.ActionForCommandLineArgument_UpdateX86Files() ? ExitCode_Success : ExitCode_GeneralError;
      }
      else if (Environment.CommandLine.Contains("--StopProductProcesses"))
      {
        // MSI Installer executes this before installing.
        // MSI Installer executes this before updating.
        OP.ProductUninstallOP productUninstallOP = new OP.ProductUninstallOP();
        // This action and the x86 update can set a non-success exit code; uninstall always
        // reports success.
        actionResult = productUninstallOP.ActionForCommandLineStopProductProcesses();
      }
      else if (commandLine.Is_Uninstall())
      {
        // MSI Installer executes this before deleting product files.
        OP.ProductUninstallOP productUninstallOP = new OP.ProductUninstallOP();
        productUninstallOP.ActionForCommandLineUninstall();
      }

      Logger.Information(String.Format("<< {0}", actionResult));
      return actionResult;
    }
    //-------------------------------------------------------------------------
    private const int ExitCode_Success = 0;
    private const int ExitCode_GeneralError = 1;
    //-------------------------------------------------------------------------
    private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    //-------------------------------------------------------------------------
  }
  //---------------------------------------------------------------------------
}
