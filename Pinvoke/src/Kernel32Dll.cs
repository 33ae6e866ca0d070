using System;
using System.Runtime.InteropServices;

namespace Pinvoke
{
    public class Kernel32Dll
    {
        public static class NativeMethods
        {
            /// <summary>
            /// Zero when this process has no console window.
            /// </summary>
            [DllImport("kernel32.dll")]
            public static extern IntPtr GetConsoleWindow();
        }
    }
}
