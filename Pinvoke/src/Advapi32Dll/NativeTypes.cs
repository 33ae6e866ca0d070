/*
 * Mirrors the LSA structures passed to the advapi32 calls. Sequential layout keeps fields in
 * declared order, so reordering them breaks the native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Pinvoke.Advapi32Dll
{
    public static class NativeTypes
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct LSA_UNICODE_STRING
        {
            /// <summary>
            /// Length and MaximumLength count bytes, not characters.
            /// </summary>
            public ushort Length;
            public ushort MaximumLength;
            public IntPtr Buffer;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct LSA_OBJECT_ATTRIBUTES
        {
            public int Length;
            public IntPtr RootDirectory;
            public IntPtr ObjectName;
            public uint Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }
    }
}
