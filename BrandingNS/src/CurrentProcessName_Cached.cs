/*
 * Returns the current process name, reading it from the process once and keeping it in a static
 * field for all later calls.
 */
using System.Diagnostics;

namespace BrandingNS
{
    internal class CurrentProcessName_Cached
    {
        private static string currentProcessName;

        internal static string Get()
        {
            if (currentProcessName == null)
            {
                using (var currentProcess = Process.GetCurrentProcess())
                {
                    currentProcessName = currentProcess.ProcessName;
                }
            }

            return currentProcessName;
        }
    }
}
