using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Common.Process
{
    /// <summary>
    /// By default, output is redirected and captured, the command line may be logged, and only exit
    /// status 0 counts as success.
    /// </summary>
    public class CommandLineProcessStarterOptions
    {
        /// <summary>
        /// Add cmdexe exit statuses as integers into this list. They are considered not as errors, but as successful exit statues.
        /// </summary>
        public List<int> AdditionalSuccessExitStatuses = new List<int>();
        /// <summary>
        /// Set to false to prevent any logging of command line. If secrets are in command line, do not log.
        /// </summary>
        public bool CanLogCommandLine = true;
        /// <summary>
        /// Use this command line to log the process. Useful when real ones contain secrets. Command line may be null and ignored.
        /// </summary>
        public string CommandLineStartingWithCmdexe_ForLogging;

        /// <summary>
        /// Output streams from process will be redirected and stored or logged in the caller.
        /// </summary>
        public bool RedirectStandardStreams = true;
        /// <summary>
        /// If redirecting, we may still write redirected streams to original streams.
        /// </summary>
        public bool WhenRedirectingStandardStreams_AlsoWriteToPreviousStandardStreams = false;
        
        /// <summary>
        /// Runs before redirection is set. It can change FileName, Arguments or other fields, but
        /// it cannot disable redirection while RedirectStandardStreams is true.
        /// </summary>
        public Action<ProcessStartInfo> Callback_OverwriteMembersOfProcessStartInfo;
    }
}
