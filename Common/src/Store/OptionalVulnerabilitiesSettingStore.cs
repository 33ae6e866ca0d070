/*
 * Saves and loads the vulnerability ID list in a data-directory text file, one ID per line,
 * through StoreInDataDir. A null or empty setting writes an empty string, which makes
 * StoreInDataDir delete the file. Reading a missing or empty file gives a setting with an empty
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using BrandingNS;
using Common.String;

namespace Common.Store
{
    public class OptionalVulnerabilitiesSettingStore : ISettingStore<OptionalVulnerabilitiesSetting>
    {
        public void Write(OptionalVulnerabilitiesSetting settings)
        {
            StoreInDataDir storeInDataDir = new StoreInDataDir(ProductPathSymbolicName.DATADIR_ignorevulnerabilitiesDOTtxt);

            if (settings == null || settings.Vulnerabilities.Count == 0)
            {
                storeInDataDir.WriteString(string.Empty);
                return;
            }

            // Joined with the platform newline; Read splits with GetLines, which accepts \n, \r or
            // \r\n.
            string text = string.Join(System.Environment.NewLine, settings.Vulnerabilities.ToArray());
            storeInDataDir.WriteString(text);
        }

        public OptionalVulnerabilitiesSetting Read()
        {
            OptionalVulnerabilitiesSetting settings = new OptionalVulnerabilitiesSetting();
            StoreInDataDir storeInDataDir = new StoreInDataDir(ProductPathSymbolicName.DATADIR_ignorevulnerabilitiesDOTtxt);
            string text = storeInDataDir.ReadString();
            ExtractorFromString extractor = new ExtractorFromString();
            if (!string.IsNullOrEmpty(text))
            {
                settings.Vulnerabilities.AddRange(extractor.GetLines(text));
            }

            return settings;
        }
    }
}
