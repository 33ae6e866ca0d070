/*
 * Wraps user32 message boxes and window display. MessageBox forwards its arguments to MessageBoxW
 * and casts the numeric answer to MessageBoxResult. The nested enums give names to the style bits
 * and the button codes.
 */
using System;
using System.Runtime.InteropServices;

namespace Pinvoke
{
    public class User32Dll
    {
        public static class NativeMethods
        {
            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

            [DllImport("user32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
            public static extern int MessageBoxW(IntPtr hWnd, string lpText, string lpCaption, uint uType);
        }

        public static class NativeTypes
        {
            /// <summary>
            /// The button choices, 0x0 to 0x6, are alternatives, not separate bits. Combine one of
            /// them with the default-button and modal values: MB_YESNO | MB_DEFBUTTON2 gives 0x104,
            /// with No as the default.
            /// </summary>
            [Flags]
            public enum MessageBoxType : uint
            {
                MB_OK = 0x0,
                MB_OKCANCEL = 0x1,
                MB_ABORTRETRYIGNORE = 0x2,
                MB_YESNOCANCEL = 0x3,
                MB_YESNO = 0x4,
                MB_RETRYCANCEL = 0x5,
                MB_CANCELTRYCONTINUE = 0x6,
                MB_DEFBUTTON2 = 0x100,
                MB_DEFBUTTON3 = 0x200,
                MB_SYSTEMMODAL = 0x1000,
            }

            /// <summary>
            /// MessageBoxW returns 0 when it fails, and the cast in MessageBox passes that through
            /// as an unnamed value.
            /// </summary>
            public enum MessageBoxResult
            {
                IDOK = 1,
                IDCANCEL = 2,
                IDABORT = 3,
                IDRETRY = 4,
                IDIGNORE = 5,
                IDYES = 6,
                IDNO = 7,
                IDTRYAGAIN = 10,
                IDCONTINUE = 11,
            }
        }

        public NativeTypes.MessageBoxResult MessageBox(IntPtr windowHandle, string text, string caption, NativeTypes.MessageBoxType messageBoxType)
        {
            // Passing IntPtr.Zero as the handle shows a box with no owner window.
            return (NativeTypes.MessageBoxResult)NativeMethods.MessageBoxW(windowHandle, text, caption, (uint)messageBoxType);
        }
    }
}
