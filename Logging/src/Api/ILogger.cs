using System;

namespace Logging.Api
{
    /// <summary>
    /// Writes one line per call to the log of this process; a failure to write never reaches the
    /// caller.
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);
        void Information(string message);
        void Warning(string message);
        void Error(string message);
        void Error(Exception exception);
        void Error(string message, Exception exception);
    }
}
