/*
 * Ends the whole process with exit code -1 if it is still running after a given number of
 * milliseconds. Start launches a thread that polls every 250 ms until the limit passes or the
 * shared cancellation token is signalled. Stop signals it and joins the thread, while Dispose only
 * releases the token source, so Stop comes before Dispose.
 */
using Logging.Api;
using System;
using System.Reflection;
using System.Threading;

namespace InstallerHelper
{
  //---------------------------------------------------------------------------
  internal class Watchdog_SelfKiller : IDisposable
  {
    //-------------------------------------------------------------------------
    public Watchdog_SelfKiller(int countOfMillisecondsThisProcessIsAllowedToRun)
    {
      this.countOfMillisecondsThisProcessIsAllowedToRun = countOfMillisecondsThisProcessIsAllowedToRun;
    }
    //-------------------------------------------------------------------------
    public void Dispose()
    {
      cancellationTokenSource.Dispose();
    }
    //-------------------------------------------------------------------------
    public void Start()
    {
      // A new Thread is a foreground thread, so until Stop is called it keeps the process alive
      // after Main returns and then ends it with -1 once the limit passes.
      thread = new Thread(ThreadMain);
      thread.Start(cancellationTokenSource.Token);
    }
    //-------------------------------------------------------------------------
    public void Stop()
    {
      // Cancelling first lets the loop notice within one 250 ms sleep, so Join waits at most about
      // that long; before Start, thread is null and only the cancel happens.
      cancellationTokenSource.Cancel();

      if (thread != null)
      {
        thread.Join();
      }
    }
    //-------------------------------------------------------------------------
    private void ThreadMain(object obj)
    {
      CancellationToken cancellationToken = (CancellationToken)obj;

      DateTime updateThreadStartingTimeUtc = DateTime.UtcNow;
      while ((DateTime.UtcNow - updateThreadStartingTimeUtc).TotalMilliseconds < countOfMillisecondsThisProcessIsAllowedToRun && !cancellationToken.IsCancellationRequested)
      {
        Thread.Sleep(250);
      }

      // Both conditions are checked again because the loop ends for either reason; with a limit of
      // 1000 ms the exit comes between about 1000 and 1250 ms, and a cancel seen here prevents it.
      if ((DateTime.UtcNow - updateThreadStartingTimeUtc).TotalMilliseconds >= countOfMillisecondsThisProcessIsAllowedToRun && !cancellationToken.IsCancellationRequested)
      {
        Logger.Error(String.Format("The countOfMillisecondsThisProcessIsAllowedToRun {0} have passed. Killing this process.", countOfMillisecondsThisProcessIsAllowedToRun));

        Environment.Exit(-1);
      }
    }
    //-------------------------------------------------------------------------
    private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    //-------------------------------------------------------------------------
    private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
    private readonly int countOfMillisecondsThisProcessIsAllowedToRun;
    private Thread thread;
    //-------------------------------------------------------------------------
  }
  //---------------------------------------------------------------------------
}
