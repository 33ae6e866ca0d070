/*
 * Answers questions about the installer's command line by searching the whole raw command line
 * string held in one field, never a parsed argument list. Flags are plain substring tests, and
 * some of them need the exact value "1" in double quotes. Values are cut out between `--Name "`
 * and the next double quote. The getters for the API token, license string, proxy server and UI
 * level turn a lone underscore into an empty string. The copy made for logging masks secret values
 * in both quoted and unquoted form.
 */
using Common.String;
using System;

namespace InstallerHelper
{
  //---------------------------------------------------------------------------
  internal class CommandLineOfProgram
  {
    //-------------------------------------------------------------------------
    public CommandLineOfProgram(string commandLine)
    {
      // Stored as given and never changed; every method below reads this same string, so the
      // masking in GetCommandLineForLogging affects only its return value.
      this.commandLine = commandLine;
    }
    //-------------------------------------------------------------------------
    public string GetCommandLineForLogging()
    {
      // Each replacement works on the result of the one before, quoted forms first, so the
      // unquoted patterns run on text that is already partly masked.
      string commandLineForLogging = commandLine;
      StringReplacer stringReplacer = new StringReplacer();

      // Remove the password, the API token and the license string.
      commandLineForLogging = stringReplacer.ReplaceStringBetween(commandLineForLogging, "--WindowsService_Data1 \"", "\"", "***", true);
      commandLineForLogging = stringReplacer.ReplaceStringBetween(commandLineForLogging, "--ApiToken \"", "\"", "***", true);
      commandLineForLogging = stringReplacer.ReplaceStringBetween(commandLineForLogging, "--LicenseString \"", "\"", "***", true);
      // Mono rebuilds the command line from the arguments and quotes only those with blanks, so
      // these values may also stand without quotes, up to the next blank.
      commandLineForLogging = stringReplacer.ReplaceStringBetween(commandLineForLogging, "--WindowsService_Data1 ", " ", "***", true);
      commandLineForLogging = stringReplacer.ReplaceStringBetween(commandLineForLogging, "--ApiToken ", " ", "***", true);
      commandLineForLogging = stringReplacer.ReplaceStringBetween(commandLineForLogging, "--LicenseString ", " ", "***", true);

      return commandLineForLogging;
    }
    //-------------------------------------------------------------------------
    public bool Is_ProductUpgrade()
    {
      // Needs the exact text with the value "1" in double quotes; --ProductUpgrade "0" or an
      // unquoted 1 gives false.
      return (commandLine.Contains("--ProductUpgrade \"1\""));
    }
    //-------------------------------------------------------------------------
    public string Get_ApiToken()
    {
      // The value ends at the next double quote, so it cannot itself contain one; without that
      // quote it runs to the end of the command line.
      string apiToken = new ExtractorFromString().GetStringBetween(commandLine, "--ApiToken \"", "\"", true);
      apiToken = ReplaceUnderscoreWithBlank(apiToken);
      return apiToken;
    }
    //-------------------------------------------------------------------------
    public bool Is_Install()
    {
      // Any occurrence counts, including one inside another argument's value, such as a path
      // containing /install.
      return (commandLine.Contains("/install"));
    }
    //-------------------------------------------------------------------------
    public string GetLicenseString()
    {
      string licenseString = new ExtractorFromString().GetStringBetween(commandLine, "--LicenseString \"", "\"", true);
      licenseString = ReplaceUnderscoreWithBlank(licenseString);
      return licenseString;
    }
    //-------------------------------------------------------------------------
    public string GetProxyServer()
    {
      string proxyServer = new ExtractorFromString().GetStringBetween(commandLine, "--ProxyServer \"", "\"", true);
      proxyServer = ReplaceUnderscoreWithBlank(proxyServer);
      return proxyServer;
    }
    //-------------------------------------------------------------------------
    public string Get_UILevelAsString()
    {
      string uiLevelAsString = new ExtractorFromString().GetStringBetween(commandLine, "--UILevel \"", "\"", true);
      uiLevelAsString = ReplaceUnderscoreWithBlank(uiLevelAsString);
      return uiLevelAsString;
    }
    //-------------------------------------------------------------------------
    public bool IsSilent()
    {
      // Full GUI overrides everything: with --IsUILevelFullGui "1" and --IsSilent both present the
      // result is false; otherwise a product upgrade alone is enough to be silent.
      if (Is_IsUILevelFullGui())
      {
        return false;
      }

      return (Is_ProductUpgrade() || commandLine.Contains("--IsSilent"));
    }
    //-------------------------------------------------------------------------
    public bool Is_IsUILevelFullGui()
    {
      return (commandLine.Contains("--IsUILevelFullGui \"1\""));
    }
    //-------------------------------------------------------------------------
    public bool Is_DeleteConfiguration()
    {
      return (commandLine.Contains("--DeleteConfiguration \"1\""));
    }
    //-------------------------------------------------------------------------
    public bool IsValidCommandLineForInstall()
    {
      // Valid only with /install plus either a product upgrade or the full GUI flag; /install
      // alone returns false.
      if (!Is_Install())
        return false;

      if (Is_ProductUpgrade()) // Silent
        return true;

      if (Is_IsUILevelFullGui()) // Full GUI (advanced user)
      {
        return true;
      }

      return false;
    }
    //-------------------------------------------------------------------------
    public string GetUserNameWithoutDomain()
    {
      // Unlike the other value getters, a lone underscore is returned as it is rather than turned
      // into an empty string.
      string userNameWithoutDomain = new ExtractorFromString().GetStringBetween(commandLine, "--UserNameWithoutDomain \"", "\"", true);
      return userNameWithoutDomain;
    }
    //-------------------------------------------------------------------------
    public bool Contains(string value)
    {
      return commandLine.Contains(value);
    }
    //-------------------------------------------------------------------------
    public bool Is_Uninstall()
    {
      // --Uninstall and --StopService are presence tests with no value check.
      return (commandLine.Contains("--Uninstall"));
    }
    //-------------------------------------------------------------------------
    public bool Is_StopService()
    {
      return (commandLine.Contains("--StopService"));
    }
    //-------------------------------------------------------------------------
    private string ReplaceUnderscoreWithBlank(string text)
    {
      // MSI replaces blank with underscore.
      // Reverse this replacement.

      bool isAllBlankString = (text == "_");
      // Only the whole value "_" is mapped to an empty string; "a_b" stays "a_b", and a null value
      // is returned unchanged.
      if (isAllBlankString)
      {
        text = String.Empty;
      }

      return text;
    }
    //-------------------------------------------------------------------------
    public bool Is_DeleteConfig()
    {
      // Also true when only --DeleteConfiguration is present, with any value, since that text
      // starts with --DeleteConfig.
      return (commandLine.Contains("--DeleteConfig"));
    }
    //-------------------------------------------------------------------------
    public bool HasZeroArguments()
    {
      // Reads the process arguments instead of the stored string; element 0 is the program path,
      // so a length of 1 means no arguments were given.
      return Environment.GetCommandLineArgs().Length <= 1;
    }
    //-------------------------------------------------------------------------
    private readonly string commandLine;
    //-------------------------------------------------------------------------
  }
  //---------------------------------------------------------------------------
}
