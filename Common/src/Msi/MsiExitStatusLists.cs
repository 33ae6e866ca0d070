using System.Collections.Generic;

namespace Common.Msi
{
    public class MsiExitStatusLists
    {
        /// <summary>
        /// Exit codes that count as a successful installer run besides zero.
        /// </summary>
        public List<int> GetAdditionalSuccessExitStatuses()
        {
            return new List<int>()
            {
                3010 // https://docs.microsoft.com/en-us/windows/desktop/Msi/error-codes says 'ERROR_SUCCESS_REBOOT_REQUIRED  3010 A restart is required to complete the install.'
            };
        }
    }
}
