using Logging.Api;
using Logging.Shared;
using System;
using System.IO;
using System.Reflection;

namespace InstallerHelper
{
  //---------------------------------------------------------------------------
  internal class ActionForCommandLineArgument
  {
    //-------------------------------------------------------------------------
    public bool ActionForCommandLineArgument_UpdateX86Files()
    {
      Logger.Debug(">>");

      // Any failure, including a missing x86 directory, is logged and returns false, so the caller
      // reports an error.
      try
      {
        // Windows Installer stores PET 32 bit in the PET 64 bit directory.
        if (Environment.Is64BitOperatingSystem)
        {
          Logger.Information("This is a 64 bit OS.");
        }
        else
        {
          Logger.Information("This is not a 64 bit OS. Updating x86 files.");

          // Copy files from the x86 directory to the parent directory.
          DirectoryOfThisModule directoryOfThisModule = new DirectoryOfThisModule();
          // The x86 directory is looked up beside this module, and its files are copied one level
          // up into the module's own directory.
          String x86Dir = Path.Combine(directoryOfThisModule.GetDirectoryOfThisModule(), "x86");
          string[] files = Directory.GetFiles(x86Dir, "*.*");
          foreach (string sourcePath in files)
          {
            if (!String.IsNullOrWhiteSpace(sourcePath))
            {
              String targetPath = Path.Combine(directoryOfThisModule.GetDirectoryOfThisModule(), Path.GetFileName(sourcePath));
              // Overwrite is true so a repeated install or an update replaces files left by an
              // earlier run.
              File.Copy(sourcePath, targetPath, true);
            }
          }

          Logger.Information("Successfully updated x86 files.");
        }
      }
      catch (Exception exception)
      {
        Logger.Error(exception);
        return false;
      }

      return true;
    }
    //-------------------------------------------------------------------------
    private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    //-------------------------------------------------------------------------
  }
  //---------------------------------------------------------------------------
}
