/*
 * Names product directories and files in a form ProductPaths parses: underscores separate path
 * segments, the first segment is a root member, and DOT marks a file name, with DOT becoming a
 * period.
 */
namespace BrandingNS
{
    public enum ProductPathSymbolicName
    {
        INSTALLDIR,
        DATADIR,
        INSTALLDIRINPROGRAMFILESX86,
        DATADIR_Config,
        DATADIR_Config_Files_Default,
        DATADIR_DebugLogs,
        DATADIR_Dictionaries,
        DATADIR_General,
        DATADIR_Recurrences,
        DATADIR_Storage,


        /// <summary>
        /// A file directly under DATADIR; the last underscore separates the directory from the file
        /// name, giving DATADIR\kb4ucconfig.xml.
        /// </summary>
        DATADIR_kb4ucconfigDOTxml,
        DATADIR_Recurrences_scheduledScanRecurrencev1DOTjson,
        DATADIR_Recurrences_scheduledScanRecurrencev1DOTcron,


        DATADIR_scanResultDOTjson,
        DATADIR_proxyDOTtxt,
        DATADIR_apitokenDOTtxt,
        DATADIR_lastScanTimestampDOTtxt,
        DATADIR_scheduledScanDOTjson,
        DATADIR_licenseDOTtxt,
        DATADIR_General_domainControllerDOTtxt,


        INSTALLDIR_dataDOTbin,
        INSTALLDIR_passwordiqDOTexe,
        INSTALLDIR_pqtroubleshooterDOTexe,
        DATADIR_scanSummaryv1DOTjson,
        DATADIR_customaddomaincontrollerDOTtxt,
        DATADIR_customouDOTjson,
        DATADIR_General_callhomesettingsDOTxml,
        DATADIR_ignorevulnerabilitiesDOTtxt

    }
}
