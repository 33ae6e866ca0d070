/*
 * Finds the Active Directory domain name of this computer and returns null when none is found. It
 * asks the .NET network-information API first. It falls back to the native domain controller
 * lookup in Netapi32Dll only when that first call throws. Every exception is logged and swallowed,
 * so callers get null instead of an error.
 */
using System;
using System.Reflection;
using Logging.Api;
using Pinvoke;

namespace Common.ActiveDirectory
{
    public class ComputerDomainNameGetter
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// From Visual Basic 6. 
        /// </summary>
        /// <returns>null if computer is not in Active Directory domain.</returns>
        public string GetComputerDomainName()
        {
            string result = null;
            try
            {
                bool tryNetApi32Dll = true;
                #region
                try
                {
                    string domainName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
                    if (!string.IsNullOrEmpty(domainName))
                    {
                        result = domainName;
                    }
                    // This flag is cleared only after the managed call returns. An empty domain
                    // name therefore still skips the native fallback and leaves the result null;
                    // only a thrown exception leads to the fallback.
                    tryNetApi32Dll = false; /* Tested os Microsoft Windows 10 and it works. */
                }
                catch (Exception exc)
                {
                    Logger.Error(exc);
                }
                #endregion

                if (tryNetApi32Dll)
                {
                    #region
                    int error = new Netapi32Dll().DoubleDsGetDcName(
                                        null,
                                        null,
                                        null,
                                        out Netapi32Dll.NativeTypes.DOMAIN_CONTROLLER_INFO domainControllerInfo);
                    // A non-zero status, or a zero status with an empty domain name, leaves the
                    // result as null.
                    if ((error == 0) // NO_ERROR 0
                        &&
                        (!string.IsNullOrEmpty(domainControllerInfo.DomainName)))
                    {
                        // The computer is a member of a domain.
                        result = domainControllerInfo.DomainName;
                    }
                    #endregion
                }
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }

            Logger.Debug("<< result '" + result + "'");
            return result;
        }
    }
}
