/*
 * Checks a file's embedded Authenticode signature through WinVerifyTrust. VerifyEmbeddedSignature
 * marshals a WINTRUST_FILE_INFO into unmanaged memory and points a WINTRUST_DATA at it. It then
 * calls the generic verify action with no UI and frees the unmanaged copy afterwards. The nested
 * types must match the native layouts field for field.
 */
using System;
using System.Runtime.InteropServices;

namespace Pinvoke
{
    public class WintrustDll
    {
        // The Authenticode policy provider.
        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11D0-8CC2-00C04FC295EE");
        /// <summary>
        /// Values written into WINTRUST_DATA: no dialogs, no revocation checks, the file member of
        /// the union, and no kept state between calls.
        /// </summary>
        private const uint WTD_UI_NONE = 2;
        private const uint WTD_REVOKE_NONE = 0;
        private const uint WTD_CHOICE_FILE = 1;
        private const uint WTD_STATEACTION_IGNORE = 0;

        public static class NativeMethods
        {
            [DllImport("wintrust.dll", ExactSpelling = true)]
            public static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref NativeTypes.WINTRUST_DATA pWVTData);
        }

        public static class NativeTypes
        {
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct WINTRUST_FILE_INFO
            {
                public uint cbStruct;
                public string pcwszFilePath;
                public IntPtr hFile;
                public IntPtr pgKnownSubject;
            }

            [StructLayout(LayoutKind.Sequential)]
            public struct WINTRUST_DATA
            {
                public uint cbStruct;
                public IntPtr pPolicyCallbackData;
                public IntPtr pSIPClientData;
                public uint dwUIChoice;
                public uint fdwRevocationChecks;
                public uint dwUnionChoice;
                public IntPtr pFile;
                public uint dwStateAction;
                public IntPtr hWVTStateData;
                public IntPtr pwszURLReference;
                public uint dwProvFlags;
                public uint dwUIContext;
                public IntPtr pSignatureSettings;
            }
        }

        /// <summary>
        /// Verifies the embedded Authenticode signature of a file, which fails when the file was
        /// changed after signing. Revocation is not checked here. Returns the status; 0 is valid.
        /// </summary>
        public int VerifyEmbeddedSignature(string filePath)
        {
            // cbStruct carries the managed size of the structure, which the API reads as the
            // structure size.
            var fileInfo = new NativeTypes.WINTRUST_FILE_INFO { cbStruct = (uint)Marshal.SizeOf(typeof(NativeTypes.WINTRUST_FILE_INFO)), pcwszFilePath = filePath };
            // WINTRUST_DATA takes the file info as a raw pointer, so the structure is copied into
            // memory allocated here.
            IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeTypes.WINTRUST_FILE_INFO)));
            // false because the block is freshly allocated, with nothing there to release before
            // the copy.
            Marshal.StructureToPtr(fileInfo, pFile, false);
            try
            {
                // Fields left out stay zero or null.
                var data = new NativeTypes.WINTRUST_DATA
                {
                    cbStruct = (uint)Marshal.SizeOf(typeof(NativeTypes.WINTRUST_DATA)),
                    dwUIChoice = WTD_UI_NONE,
                    fdwRevocationChecks = WTD_REVOKE_NONE,
                    dwUnionChoice = WTD_CHOICE_FILE,
                    pFile = pFile,
                    dwStateAction = WTD_STATEACTION_IGNORE,
                };
                // A zero window handle means no parent window for any UI.
                return NativeMethods.WinVerifyTrust(IntPtr.Zero, WINTRUST_ACTION_GENERIC_VERIFY_V2, ref data);
            }
            finally
            {
                // DestroyStructure frees the native copy of the path string made by
                // StructureToPtr. It must run before FreeHGlobal, which releases the block that
                // holds the pointer.
                Marshal.DestroyStructure(pFile, typeof(NativeTypes.WINTRUST_FILE_INFO));
                Marshal.FreeHGlobal(pFile);
            }
        }
    }
}
