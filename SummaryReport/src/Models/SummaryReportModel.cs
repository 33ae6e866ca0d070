using ProductModels;
using System;
using System.Collections.Generic;

namespace SummaryReport.Models
{
    /// <summary>
    /// Wraps one scan result for report binding; every property reads through ScanResults on each
    /// access, so nothing is cached.
    /// </summary>
    public class SummaryReportModel
    {
        #region Fields

        private ScanResults scanResults;

        #endregion

        #region ctor

        public SummaryReportModel(ScanResults scanResults)
        {
            this.scanResults = scanResults;
        }

        #endregion

        #region Properties

        /// <summary>
        /// May be null; the derived properties then fall back to defaults.
        /// </summary>
        public ScanResults ScanResults => scanResults;

        /// <summary>
        /// Scan end time
        /// </summary>
        public DateTime ScanDateTime => ScanResults?.ScanEndTime ?? DateTime.MinValue;

        /// <summary>
        /// Domain name
        /// </summary>
        public string DomainName => ScanResults?.DomainName;

        /// <summary>
        /// Number of accounts
        /// </summary>
        public int AccountsCount => ScanResults?.AccountsCount ?? 0;

        /// <summary>
        /// Number of vulnerabilities
        /// </summary>
        public int WeaknessesCount => ScanResults?.VulnerabilitiesCount ?? 0;

        /// <summary>
        /// Accounts with weak passwords
        /// </summary>
        public List<AccountInfo> AccountsWithWeakPassword => ScanResults?.Accounts.FindAll(p => p.HasWeakPassword);

        /// <summary>
        /// Accounts with non-unique passwords
        /// </summary>
        public List<AccountInfo> AccountsWithNonUniquePassword => ScanResults?.Accounts.FindAll(p => p.HasNonUniquePassword);

        /// <summary>
        /// Accounts with empty passwords
        /// </summary>
        public List<AccountInfo> AccountsWithEmptyPassword => ScanResults?.Accounts.FindAll(p => p.HasEmptyPassword);

        /// <summary>
        /// Accounts with clear text passwords
        /// </summary>
        public List<AccountInfo> AccountsWithClearTextPassword => ScanResults?.Accounts.FindAll(p => p.HasClearTextPassword);

        /// <summary>
        /// Accounts with passwords that never expire
        /// </summary>
        public List<AccountInfo> AccountsWithPasswordNeverExpire => ScanResults?.Accounts.FindAll(p => p.PasswordNeverExpires);

        /// <summary>
        /// Accounts with not required password
        /// </summary>
        public List<AccountInfo> AccountsWithPasswordNotRequired => ScanResults?.Accounts.FindAll(p => p.PasswordNotRequired);

        /// <summary>
        /// Accounts with LM hashes
        /// </summary>
        public List<AccountInfo> AccountsWithLmHash => ScanResults?.Accounts.FindAll(p => p.HasLMHash);

        /// <summary>
        /// Accounts with missing AES keys
        /// </summary>
        public List<AccountInfo> AccountsWithAESKeysMissing => ScanResults?.Accounts.FindAll(p => p.AESKeysMissing);

        /// <summary>
        /// Accounts with password stored using Kerberos DES encryption type
        /// </summary>
        public List<AccountInfo> AccountsWithDesEncryptionOnly => ScanResults?.Accounts.FindAll(p => p.DesEncryptionOnly);

        /// <summary>
        /// Accounts with Kerberos preauthentication missing
        /// </summary>
        public List<AccountInfo> AccountsWithPreAuthenticationMissing => ScanResults?.Accounts.FindAll(p => p.PreAuthNotRequired);

        /// <summary>
        /// Accounts with passwords breaches
        /// </summary>
        public List<AccountInfo> AccountsWithBreachedPasswords => ScanResults?.Accounts.FindAll(p => p.HasBreachedPassword);

        /// <summary>
        /// Accounts with exposed passwords
        /// </summary>
        public List<AccountInfo> AccountsWithExposedPasswords => ScanResults?.Accounts.FindAll(p => p.HasPasswordInformationExposed);

        #endregion
    }
}
