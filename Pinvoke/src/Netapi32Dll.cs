/*
 * Wraps DsGetDcNameW to locate a domain controller, with the native declarations and result
 * structure nested inside. DoubleDsGetDcName tries a normal lookup and then a forced rediscovery.
 * On success it copies the native result into a managed structure and releases the native buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace Pinvoke
{
    public class Netapi32Dll
    {
        /// <summary>
        /// Flag passed on the second DsGetDcNameW call.
        /// </summary>
        private const uint DS_FORCE_REDISCOVERY = 0x00000001;

        public static class NativeMethods
        {
            [DllImport("netapi32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
            public static extern int DsGetDcNameW(string computerName, string domainName, IntPtr domainGuid, string siteName, uint flags, out IntPtr domainControllerInfo);

            [DllImport("netapi32.dll")]
            public static extern int NetApiBufferFree(IntPtr buffer);
        }

        public static class NativeTypes
        {
            /// <summary>
            /// The Unicode CharSet makes the string fields marshal from wide-character pointers.
            /// Field order must match the native structure.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct DOMAIN_CONTROLLER_INFO
            {
                public string DomainControllerName;
                public string DomainControllerAddress;
                public uint DomainControllerAddressType;
                public Guid DomainGuid;
                public string DomainName;
                public string DnsForestName;
                public uint Flags;
                public string DcSiteName;
                public string ClientSiteName;
            }
        }

        /// <summary>
        /// Asks for a domain controller, and once more with forced rediscovery when that fails.
        /// Returns the Win32 status; 0 fills domainControllerInfo.
        /// </summary>
        public int DoubleDsGetDcName(string computerName, string domainName, string siteName, out NativeTypes.DOMAIN_CONTROLLER_INFO domainControllerInfo)
        {
            // Assigned first so the out parameter is set on every path, including failure.
            domainControllerInfo = default(NativeTypes.DOMAIN_CONTROLLER_INFO);
            // The first attempt passes no flags.
            int status = NativeMethods.DsGetDcNameW(computerName, domainName, IntPtr.Zero, siteName, 0, out IntPtr buffer);
            if (status != 0)
            {
                // Reached only when the first call fails, and it reuses the same out buffer
                // variable. Its status is the one returned.
                status = NativeMethods.DsGetDcNameW(computerName, domainName, IntPtr.Zero, siteName, DS_FORCE_REDISCOVERY, out buffer);
            }

            if (status == 0)
            {
                // The structure is read into managed fields before NetApiBufferFree releases the
                // buffer, since the buffer cannot be used afterwards.
                domainControllerInfo = (NativeTypes.DOMAIN_CONTROLLER_INFO)Marshal.PtrToStructure(buffer, typeof(NativeTypes.DOMAIN_CONTROLLER_INFO));
                NativeMethods.NetApiBufferFree(buffer);
            }

            return status;
        }
    }
}
