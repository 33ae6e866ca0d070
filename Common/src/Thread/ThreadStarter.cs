/*
 * Runs a delegate on one background thread and lets the caller wait for it to end. Start wraps the
 * constructor's cancellation token and an optional argument in a CancellationTokenAndObject, which
 * the delegate receives as its parameter. EndStop then blocks until the thread returns.
 */
using System.Reflection;
using System.Threading;
using Logging.Api;

namespace Common.Thread
{
    public class ThreadStarter
    {
        private readonly ParameterizedThreadStart parameterizedThreadStart;
        private readonly CancellationToken cancellationToken;
        private readonly string name;
        private System.Threading.Thread thread;

        public ThreadStarter(ParameterizedThreadStart parameterizedThreadStart, CancellationToken cancellationToken, string name = "")
        {
            this.parameterizedThreadStart = parameterizedThreadStart;
            this.cancellationToken = cancellationToken;
            this.name = name;
        }

        public void Start(object obj = null)
        {
            Logger.Debug(">>");

            thread = new System.Threading.Thread(parameterizedThreadStart)
            {
                IsBackground = true,
                Name = name
            };

            thread.Start(new CancellationTokenAndObject { CancellationToken = cancellationToken, Obj = obj });
        }

        public void EndStop()
        {
            Logger.Debug(">>");

            // This only waits and does not cancel, so it returns only once the delegate ends on
            // its own or reacts to the token. Start must have been called first, since thread is
            // null before then.
            thread.Join();

            Logger.Debug("<<");
        }

        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

    public class CancellationTokenAndObject
    {
        public CancellationToken CancellationToken;
        public object Obj;
    }
}
