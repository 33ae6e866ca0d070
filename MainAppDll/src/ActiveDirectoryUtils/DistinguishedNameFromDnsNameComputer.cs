using System.Linq;

namespace ActiveDirectoryUtils
{
    public class DistinguishedNameFromDnsNameComputer
    {
        /// <summary>
        /// "corp.example.com" gives "DC=corp,DC=example,DC=com"; empty when a label is missing.
        /// </summary>
        public string GetDNFromDnsName(string dnsName)
        {
            string[] labels = (dnsName ?? string.Empty).Trim().Split('.');
            if (labels.Any(string.IsNullOrWhiteSpace))
            {
                return string.Empty;
            }

            return string.Join(",", labels.Select(label => "DC=" + label));
        }
    }
}
