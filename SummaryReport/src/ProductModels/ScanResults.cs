using System;
using System.Collections.Generic;

namespace ProductModels
{
    /// <summary>
    /// The result of one scan of a domain, as the scan saves it (JSON).
    /// </summary>
    public class ScanResults
    {
        public DateTime ScanEndTime { get; set; }

        public string DomainName { get; set; }

        public int AccountsCount { get; set; }

        public int VulnerabilitiesCount { get; set; }

        public List<AccountInfo> Accounts { get; set; } = new List<AccountInfo>();
    }
}
