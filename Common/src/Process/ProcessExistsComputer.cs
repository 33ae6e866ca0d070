/*
 * Checks whether any running process has the image name of the given file, with directory and
 * extension stripped. So "C:\bin\foo.exe" matches any process named "foo". An error while listing
 * processes is logged and reported as false.
 */
using System.Reflection;
using Logging.Api;

namespace Common.Process
{
    public class ProcessExistsComputer
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool ExistsProcess(string process_FileName)
        {
            bool result = false;
            try
            {
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(process_FileName));
                if (processes.Length > 0)
                {
                    result = true;
                }
            }
            catch (System.Exception exc)
            {
                Logger.Error(exc);
            }
            return result;
        }
    }
}
