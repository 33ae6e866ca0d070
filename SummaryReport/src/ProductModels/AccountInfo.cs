/*
 * Holds one scanned account's weakness flags as plain settable properties with no logic. Each flag
 * stays false until the scan sets it.
 */
namespace ProductModels
{
    /// <summary>
    /// One scanned account: the weaknesses that the scan found.
    /// </summary>
    public class AccountInfo
    {
        public bool HasWeakPassword { get; set; }

        public bool HasNonUniquePassword { get; set; }

        public bool HasEmptyPassword { get; set; }

        public bool HasClearTextPassword { get; set; }

        public bool PasswordNeverExpires { get; set; }

        public bool PasswordNotRequired { get; set; }

        public bool HasLMHash { get; set; }

        public bool AESKeysMissing { get; set; }

        public bool DesEncryptionOnly { get; set; }

        public bool PreAuthNotRequired { get; set; }

        public bool HasBreachedPassword { get; set; }

        public bool HasPasswordInformationExposed { get; set; }
    }
}
