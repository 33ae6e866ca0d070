/*
 * Declares the advapi32 entry points for resolving an account name to a SID and granting account
 * rights through an LSA policy handle. A policy handle from LsaOpenPolicy is passed to
 * LsaAddAccountRights and must be released with LsaClose.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Pinvoke.Advapi32Dll
{
    public static class NativeMethods
    {
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a lookup failed. With a zero Sid
        /// and zero sizes, the call reports the buffer sizes it needs.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "LookupAccountNameW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LookupAccountName(string lpSystemName, string lpAccountName, IntPtr Sid, ref int cbSid, StringBuilder ReferencedDomainName, ref int cchReferencedDomainName, ref int peUse);

        [DllImport("advapi32.dll")]
        public static extern bool IsValidSid(IntPtr pSid);

        /// <summary>
        /// Returns an NTSTATUS, 0 on success. LsaNtStatusToWinError turns a nonzero status into a
        /// Win32 error code.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern uint LsaOpenPolicy(ref NativeTypes.LSA_UNICODE_STRING SystemName, ref NativeTypes.LSA_OBJECT_ATTRIBUTES ObjectAttributes, int DesiredAccess, out IntPtr PolicyHandle);

        [DllImport("advapi32.dll")]
        public static extern uint LsaAddAccountRights(IntPtr policyHandle, IntPtr AccountSid, NativeTypes.LSA_UNICODE_STRING[] UserRights, int CountOfRights);

        [DllImport("advapi32.dll")]
        public static extern uint LsaClose(IntPtr ObjectHandle);

        [DllImport("advapi32.dll")]
        public static extern int LsaNtStatusToWinError(uint status);
    }
}
