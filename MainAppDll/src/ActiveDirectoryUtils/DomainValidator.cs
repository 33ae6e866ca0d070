using System.Linq;
using System.Text.RegularExpressions;

namespace ActiveDirectoryUtils
{
    public static class DomainValidator
    {
        /// <summary>
        /// One DNS label: letters, digits and hyphens, 1 to 63 characters, no hyphen at either end.
        /// </summary>
        private static readonly Regex Label = new Regex("^[A-Za-z0-9]([A-Za-z0-9-]{0,61}[A-Za-z0-9])?$");

        internal static bool IsValidLabel(string label)
        {
            return Label.IsMatch(label);
        }

        /// <summary>
        /// A DNS domain name: dot-separated labels, none of them empty.
        /// </summary>
        public static bool IsValidDomain(string domainName)
        {
            return !string.IsNullOrEmpty(domainName) && domainName.Length <= 253 && domainName.Split('.').All(IsValidLabel);
        }
    }
}
