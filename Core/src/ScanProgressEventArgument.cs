/*
 * Carries a scan's counters and percentage as plain settable properties; nothing here computes or
 * checks them, so whoever raises progress fills every value.
 */
namespace Core
{
    public class ScanProgressEventArgument
    {
        public long UsersCount { get; set; }
        public long TotalVulnerablePasswords { get; set; }
        public long TotalVulnerablePasswordsChecked { get; set; }
        public long TotalUsersWithVulnerablePasswordFound { get; set; }
        public long TotalUsersWithSamePasswordFound { get; set; }
        public int ProgressPercentage { get; set; }
        public long VulnerabilitiesCount { get; set; }
    }
}
