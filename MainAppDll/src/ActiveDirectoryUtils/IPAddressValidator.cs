/*
 * Accepts a string when it is either a strict IPv4 dotted quad or something the framework parses
 * as an IPv6 address. Null and empty are rejected up front.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace ActiveDirectoryUtils
{
    public static class IPAddressValidator
    {
        private static readonly Regex DottedQuad = new Regex(@"^((25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)\.){3}(25[0-5]|2[0-4]\d|1\d\d|[1-9]?\d)$");

        /// <summary>
        /// An IPv4 dotted quad or an IPv6 address.
        /// </summary>
        public static bool IsValidIPAddress(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }

            // Checking for ':' first keeps short IPv4 forms that TryParse accepts, such as "10.1",
            // out of the IPv6 branch.
            return DottedQuad.IsMatch(address)
                || (address.Contains(":") && IPAddress.TryParse(address, out IPAddress parsed) && parsed.AddressFamily == AddressFamily.InterNetworkV6);
        }
    }
}
