/*
 * Finds the full path of this process's executable through its main module. It also finds that
 * file's directory with a trailing separator, such as "C:\app\" for "C:\app\x.exe".
 */
using System.Diagnostics;

namespace Common.Process
{
    public class ExecutableOfThisProcess
    {
        public string GetFullPathOfExecutableOfThisProcess()
        {
            return System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
        }

        public string GetDirectoryOfExecutableOfThisProcess()
        {
            return new DirectoryNameWithEndingSeparator().Path_GetDirectoryNameWithEndingSeparator(GetFullPathOfExecutableOfThisProcess());
        }
    }
}
