namespace ActiveDirectoryUtils
{
    public static class ComputerNameValidator
    {
        /// <summary>
        /// A host name by the DNS label rules; a single-label (NetBIOS) name has at most 15
        /// characters.
        /// </summary>
        public static bool IsValidComputerName(string computerName)
        {
            if (string.IsNullOrEmpty(computerName))
            {
                return false;
            }

            return computerName.Contains(".")
                ? DomainValidator.IsValidDomain(computerName)
                : computerName.Length <= 15 && DomainValidator.IsValidLabel(computerName);
        }
    }
}
