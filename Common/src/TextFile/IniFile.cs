/*
 * Reads "key=value" lines from a text file and uses their values to override defaults. A missing
 * file, a missing key or an empty value all give an empty string, which Improve and ImproveBoolean
 * treat as "keep the initial value".
 */
using System;
using System.IO;
using BrandingNS;
using Common.String;

namespace Common.TextFile
{
    public class IniFile
    {
        private readonly string filePath;
        private string fileContent;

        public IniFile(string filePath)
        {
            this.filePath = filePath;
        }

        public string Read(string keyName)
        {
            string result = string.Empty;
            if (!File.Exists(this.filePath))
            {
                return result;
            }

            // The content is loaded on the first read that finds the file and kept on this
            // instance. It is reloaded only while it is empty, so later edits to a non-empty file
            // go unseen.
            if (string.IsNullOrEmpty(this.fileContent))
            {
                this.fileContent = File.ReadAllText(this.filePath);
            }

            // A line break must come before the key; one is put before the content so a key on the
            // first line is matched too. The value runs to the next line break or to the end of the
            // file. Matching is ordinal and case-sensitive.
            result = new ExtractorFromString().GetStringBetween(Environment.NewLine + this.fileContent, Environment.NewLine + keyName + "=", Environment.NewLine);
            return result;
        }

        public string Improve(string keyName, string initialValue)
        {
            string result = initialValue;
            string keyValue = this.Read(keyName);
            if (!string.IsNullOrEmpty(keyValue))
            {
                result = keyValue;
            }

            return result;
        }

        public bool ImproveBoolean(string keyName, bool initialValue)
        {
            bool result = initialValue;
            string keyValue = this.Read(keyName);
            if (!string.IsNullOrEmpty(keyValue))
            {
                // Any non-empty value other than "true" in any letter case gives false; for
                // example, "yes" or "1" turns a default of true into false.
                result = string.Equals(keyValue, true.ToString(), System.StringComparison.InvariantCultureIgnoreCase);
            }

            return result;
        }
    }

    public class IniFilePath
    {
        /// <summary>
        /// Computed once, on first use of IniFilePath.
        /// </summary>
        public static readonly string ProductOverrideIni = new ExoticFiles().GetProductOverrideIniFilePath();
    }

    public class IniFile_Key
    {
        public const string Autoupdate_NewInstallerKitName = "Autoupdate_NewInstallerKitName";
        public const string Autoupdate_BaseUri = "Autoupdate_BaseUri";
        public const string Autoupdate_Token = "Autoupdate_Token";
        public const string Autoupdate_ResponseJson = "Autoupdate_ResponseJson";
        public const string Autoupdate_Channel = "Autoupdate_Channel";
        public const string Autoupdate_ProductVersionOnQuadaviaServer = "Autoupdate_ProductVersionOnQuadaviaServer";
        public const string NonAutoupdate_BaseUri = "NonAutoupdate_BaseUri";
    }
}
