/*
 * Lists as constants the file names of the product's executables and its configuration and
 * settings files.
 */
namespace BrandingNS
{
    public class ProductFileName
    {
        public const string MainAppExe = "passwordexposuretest.exe";
        public const string ScanningParametersXml = "scanningParameters.xml";
        public const string LoggersettingsXml = "loggersettings.xml";
        public const string UpdaterExe = "petupdater.exe";
        public const string TroubleshooterExe = "pettroubleshooter.exe";
        public const string InstallerHandlerExe = "InstallerHandler.exe";
        public const string ProductdebugXml = "productdebug.xml";
        /// <summary>
        /// Placed after the short product prefix by ExoticFiles, giving petProductOverride.ini.
        /// </summary>
        public const string ProductOverrideIni = "ProductOverride.ini";
    }
}
