/*
 * Shows a native message box with MB_SYSTEMMODAL always OR-ed into the caller's type flags. The
 * caller's buttons and icon are kept, and the box also gets system-modal behaviour. Show_Logged
 * does the same and then logs the message text with the button result.
 */
using System;
using System.Reflection;
using Logging.Api;
using Pinvoke;

namespace Common.Dialog
{
    public class TopmostMessageBox
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public User32Dll.NativeTypes.MessageBoxResult Show(IntPtr windowHandle, string text, string caption, User32Dll.NativeTypes.MessageBoxType messageBoxType)
        {
            return new User32Dll().MessageBox(windowHandle, text, caption, User32Dll.NativeTypes.MessageBoxType.MB_SYSTEMMODAL | messageBoxType);
        }

        public User32Dll.NativeTypes.MessageBoxResult Show_Logged(IntPtr windowHandle, string text, string caption, User32Dll.NativeTypes.MessageBoxType messageBoxType)
        {
            User32Dll.NativeTypes.MessageBoxResult result = Show(windowHandle, text, caption, messageBoxType);
            Logger.Debug($"<< '{text}' result '{result}'");
            return result;
        }
    }
}
