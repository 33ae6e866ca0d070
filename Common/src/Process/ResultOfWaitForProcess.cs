/*
 * Plain data holder for the exit status and output texts of a process run.
 */
namespace Common.Process
{
    public class ResultOfWaitForProcess
    {
        public int ExitStatus;
        public string StandardOutput;
        public string StandardError;
    }
}
