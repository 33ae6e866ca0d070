/*
 * Hides or shows the console window of this process, using GetConsoleWindow from kernel32 and
 * ShowWindow from user32. Hiding sends two ShowWindow commands in sequence and logs the handle in
 * hex. Showing sends one command and logs nothing.
 */
using System;
using System.Reflection;
using Logging.Api;
using Pinvoke;

namespace Common.Console
{
    public class ConsoleWindowHider
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public void HideConsoleWindow()
        {
            IntPtr consoleWindowHandle = Kernel32Dll.NativeMethods.GetConsoleWindow();
            
            User32Dll.NativeMethods.ShowWindow(consoleWindowHandle, 6);
            
            User32Dll.NativeMethods.ShowWindow(consoleWindowHandle, 0);
            
            Logger.Debug($"<< '0x{consoleWindowHandle.ToInt32():X8}'");
        }

        public void ShowConsoleWindow()
        {
            User32Dll.NativeMethods.ShowWindow(Pinvoke.Kernel32Dll.NativeMethods.GetConsoleWindow(), 5);
        }
    }
}
