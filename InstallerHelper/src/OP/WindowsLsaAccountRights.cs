/*
 * Grants a named privilege to a Windows account through the LSA API. SetRight resolves the account
 * name to a SID with LookupAccountName, opens the local policy with LsaOpenPolicy, adds the right
 * with LsaAddAccountRights, then closes the policy handle. Each failure is logged and gives false,
 * and the SID buffer is freed on every path.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices; /*Marshal*/
using System.Text; /*StringBuilder*/

using Logging.Api;
using Pinvoke.Advapi32Dll;

namespace InstallerHelper.OP
{
    public class WindowsLsaAccountRights
    {
        private static readonly ILogger Logger =
                LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Access mask passed to LsaOpenPolicy.
        /// </summary>
        private const int PolicyAccessRights = 0x1FFF;

        public bool SetRight(string accountName, string privilegeName)
        {
            bool result = false;

            IntPtr pSid = IntPtr.Zero;

            int cbSid = 0;
            int cbDomainName = 0;
            int eUse = 0;
            // This first call, with zero sizes and no buffers, is used only to fill cbSid and
            // cbDomainName with the sizes needed, and its result is ignored.
            NativeMethods.LookupAccountName(null, accountName, pSid, ref cbSid, null, ref cbDomainName, ref eUse);

            Logger.Information("Called LookupAccountName in order to get the size of buffers.");

            var domainName = new StringBuilder(cbDomainName);
            pSid = Marshal.AllocHGlobal(cbSid);
            bool resultApiCall = NativeMethods.LookupAccountName(null, accountName, pSid, ref cbSid, domainName, ref cbDomainName, ref eUse);

            // Read right after the call, before logging makes other calls that could change the
            // last error.
            int errorLookupAccountName = Marshal.GetLastWin32Error();

            Logger.Information($"LookupAccountName result {resultApiCall}. IsValidSid {NativeMethods.IsValidSid(pSid)}. LookupAccountName domainName {domainName}.");

            if (!resultApiCall)
            {
                Logger.Information($"LookupAccountName failed. GetLastError returned {errorLookupAccountName}.");
                result = false;
            }
            else
            {
                Logger.Information($"LookupAccountName succeeded.");

                // Get the policy Handle
                NativeTypes.LSA_UNICODE_STRING systemName = new NativeTypes.LSA_UNICODE_STRING();
                
                // Every field is set to zero, as LsaOpenPolicy expects for this structure.
                NativeTypes.LSA_OBJECT_ATTRIBUTES objectAttributes = new NativeTypes.LSA_OBJECT_ATTRIBUTES();
                {
                    objectAttributes.Length = 0;
                    objectAttributes.RootDirectory = IntPtr.Zero;
                    objectAttributes.Attributes = 0;
                    objectAttributes.SecurityDescriptor = IntPtr.Zero;
                    objectAttributes.SecurityQualityOfService = IntPtr.Zero;
                }

                IntPtr lsaHandle;

                // LsaNtStatusToWinError turns the NTSTATUS into a Win32 error code, where 0 means
                // success.
                int lsaErrorCode = NativeMethods.LsaNtStatusToWinError
                                        ( NativeMethods.LsaOpenPolicy(ref systemName, ref objectAttributes, PolicyAccessRights, out lsaHandle) );

                Logger.Information("Get policy.");

                if (lsaErrorCode != 0)
                {
                    Logger.Information($"LsaOpenPolicy failed and returned {lsaErrorCode}.");
                    result = false;
                }
                else
                {
                    Logger.Information($"LsaOpenPolicy succeeded.");

                    // Set The Privilege
                    NativeTypes.LSA_UNICODE_STRING[] userRights = new NativeTypes.LSA_UNICODE_STRING[1];
                    {
                        // Length counts bytes without the terminator and MaximumLength counts them
                        // with it. For "SeServiceLogonRight" (19 characters) that gives 38 and 40.
                        userRights[0] = new NativeTypes.LSA_UNICODE_STRING()
                        {
                            Buffer = Marshal.StringToHGlobalUni(privilegeName),
                            Length = (ushort)(privilegeName.Length * sizeof(char)),
                            MaximumLength = (ushort)((privilegeName.Length + 1) * sizeof(char)),
                        };
                    }

                    lsaErrorCode = NativeMethods.LsaNtStatusToWinError
                                            (NativeMethods.LsaAddAccountRights
                                                    (policyHandle: lsaHandle, AccountSid: pSid, UserRights: userRights, CountOfRights: 1));
                    // The unmanaged copy of the privilege name is freed as soon as the call
                    // returns, whether it succeeded or not.
                    Marshal.FreeHGlobal(userRights[0].Buffer);

                    if (lsaErrorCode != 0)
                    {
                        Logger.Error($"LsaAddAccountRights failed and returned {lsaErrorCode}.");
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }

                    // The policy handle is closed only on this branch, the only one where
                    // LsaOpenPolicy succeeded.
                    NativeMethods.LsaClose(lsaHandle);
                }
            }

            // pSid was allocated on every path before the branches, so it is freed once here after
            // both.
            Marshal.FreeHGlobal(pSid);

            Logger.Information($"<< '{accountName}' '{privilegeName}' result {result}");
            return result;
        }
    }
}
