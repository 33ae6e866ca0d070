/*
 * Decides whether this computer is joined to an Active Directory domain, and whether the current
 * user, or a given domain name, belongs to that domain. The membership checks read the user's
 * domain from Environment.UserDomainName and then from the USERDOMAIN and USERDNSDOMAIN
 * environment variables, and stop at the first source that matches. All matching goes through
 * IsSameDomain_NetbiosAndDnsName. It accepts an exact case-insensitive match, or equal first parts
 * of the names split at the first dot. A ProductDebug flag can switch detection off, and then both
 * membership checks answer true without looking anything up. Exceptions inside the membership
 * checks are logged and give a false result.
 */
using System;
using System.Reflection;

using Logging.Api;

namespace InstallerHelper.OP
{
    public class ADDomainDetection
    {
        private static readonly ILogger Logger =
                LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// True when the domain name getter returns a non-empty string. Exceptions from the getter
        /// are not caught here and reach the caller.
        /// </summary>
        public bool IsThisComputerJoinedToADDomain()
        {
            bool result = false;

            string domainName = new Common.ActiveDirectory.ComputerDomainNameGetter().GetComputerDomainName();

            result = !string.IsNullOrEmpty(domainName);

            Logger.Debug($"<< result {result} domainName '{domainName}'");

            return result;
        }

        public bool IsCurrentUserMemberOfADDomainToWhichThisComputerIsJoined()
        {
            bool result = false;

            try
            {
                if (ShouldNotPerformADDomainDetection())
                {
                    // There was an earlier International also fast installation failure
                    // International without this test still does not have CDR, network CDR
                    // and offline license examination. That is OK.
                    // International fast without this test fails because Outlook profiles are not creaed.
                    result = true;
                }
                else
                {
                    // To call this method, current thread must run as an AD user.
                    string nameOfDomainOfCurrentUser /*Local user name differs*/ = Environment.UserDomainName;

                    // Throwing here lands in the catch below, so an empty user domain ends as a
                    // logged error and a false result.
                    if (string.IsNullOrEmpty(nameOfDomainOfCurrentUser))
                    {
                        string message = "nameOfDomainOfCurrentUser is empty. This never happens.";
                        Logger.Error(message);

                        throw new Exception(message);
                    }

                    // The || chain stops at the first true. The private check throws
                    // ArgumentNullException for a null or empty name, which ends the chain. For
                    // example, if UserDomainName does not match and USERDOMAIN is unset, the catch
                    // below runs, USERDNSDOMAIN is never tried, and the method returns false.
                    result = IsADDomainTheADDomainToWhichThisComputerIsJoined(nameOfDomainOfCurrentUser)
                        || IsADDomainTheADDomainToWhichThisComputerIsJoined
                                    (Environment.GetEnvironmentVariable("USERDOMAIN"))
                        || IsADDomainTheADDomainToWhichThisComputerIsJoined
                                    (Environment.GetEnvironmentVariable("USERDNSDOMAIN"));
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }

            Logger.Debug($"<< result {result}");

            return result;
        }

        /// <summary>
        /// Compares the given domain name with the current user's domain from the same three
        /// sources. Unlike the other membership check, it never asks which domain the computer is
        /// joined to. For example, 'CORP' given while USERDNSDOMAIN is 'corp.example.com' can match
        /// on the third comparison through the part before the first dot.
        /// </summary>
        public bool IsADDomainTheADDomainToWhichThisComputerIsJoined_CurrentThreadRunsAsUserFromTheADDomainToWhichThisComputerIsJoined(string domainName_PartOfDomainBackslashUser)
        {
            bool result = false;

            try
            {
                if (ShouldNotPerformADDomainDetection())
                {
                    // There was an earlier International also fast installation failure
                    // International without this test still does not have CDR, network CDR
                    // and offline license examination. That is OK.
                    // International fast without this test fails because Outlook profiles are not creaed.
                    result = true;
                }
                else
                {
                    // To call this method, current thread must run as an AD user.
                    string nameOfDomainOfCurrentUser /*Local user name differs*/ = Environment.UserDomainName;

                    if (string.IsNullOrEmpty(nameOfDomainOfCurrentUser))
                    {
                        string message = "nameOfDomainOfCurrentUser is empty. This never happens.";
                        Logger.Error(message);

                        throw new Exception(message);
                    }

                    result = IsSameDomain_NetbiosAndDnsName(domainName_PartOfDomainBackslashUser, nameOfDomainOfCurrentUser)
                        || IsSameDomain_NetbiosAndDnsName(domainName_PartOfDomainBackslashUser
                                    , Environment.GetEnvironmentVariable("USERDOMAIN"))
                        || IsSameDomain_NetbiosAndDnsName(domainName_PartOfDomainBackslashUser
                                    , Environment.GetEnvironmentVariable("USERDNSDOMAIN"));
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }

            Logger.Debug($"<< result {result}");

            return result;
        }

        /// <summary>
        /// True only when the given name is not this machine's name and matches the computer's
        /// joined domain by full name or first part. An account domain equal to
        /// Environment.MachineName marks a local account, which never counts as a domain member.
        /// Empty input throws before the try, so that exception reaches the caller instead of the
        /// local catch.
        /// </summary>
        private bool IsADDomainTheADDomainToWhichThisComputerIsJoined(string domainName_PartOfDomainBackslashUser)
        {
            bool result = false;

            if (string.IsNullOrEmpty(domainName_PartOfDomainBackslashUser))
            {
                throw new ArgumentNullException(nameof(domainName_PartOfDomainBackslashUser));
            }

            try
            {
                string nameOfDomainToWhichThisComputerIsJoined = new Common.ActiveDirectory.ComputerDomainNameGetter().GetComputerDomainName();

                Logger.Debug($"Given AD domain name '{domainName_PartOfDomainBackslashUser}' nameOfDomainToWhichThisComputerIsJoined '{nameOfDomainToWhichThisComputerIsJoined}' Environment.MachineName '{Environment.MachineName}'.");

                if (domainName_PartOfDomainBackslashUser.Equals(Environment.MachineName, StringComparison.InvariantCultureIgnoreCase))
                {
                    Logger.Debug("Local user.");
                }
                else if (IsSameDomain_NetbiosAndDnsName(nameOfDomainToWhichThisComputerIsJoined, domainName_PartOfDomainBackslashUser))
                {
                    result = true;
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }

            Logger.Debug($"<< result {result}");

            return result;
        }

        /// <summary>
        /// Two names are the same domain if they are equal ignoring case. Otherwise they match if
        /// the first items from splitting each name at "." are equal ignoring case, so a DNS-style
        /// name and a short name can match.
        /// </summary>
        private bool IsSameDomain_NetbiosAndDnsName(string oneNameOfDomain, string anotherNameOfDomain)
        {
            bool result = false;

            if (oneNameOfDomain.Equals(anotherNameOfDomain, StringComparison.InvariantCultureIgnoreCase))
            {
                // Both full domain names are the same
                result = true;
            }
            else
            {
                string netbiosName1 = new Common.String.ExtractorFromString().SplitFirst_RestBeginsWithSeparator(oneNameOfDomain, ".", true).Item1;
                string netbiosName2 = new Common.String.ExtractorFromString().SplitFirst_RestBeginsWithSeparator(anotherNameOfDomain, ".", true).Item1;

                if (netbiosName1.Equals(netbiosName2, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Both NetBIOS domain names are the same.
                    result = true;
                }
            }

            Logger.Debug($"<< domain names '{oneNameOfDomain}' and '{anotherNameOfDomain}' result {result}");
            return result;
        }

        /// <summary>
        /// Reads the "petforcenoaddomaindetection" flag through ProductDebug; true makes both
        /// membership checks skip detection.
        /// </summary>
        private bool ShouldNotPerformADDomainDetection()
        {
            return new Logging.Misc.ProductDebug().GetBool("petforcenoaddomaindetection");
        }
    }

}
