using Xunit;

// The tests share the data directory, the registry and the log files of this process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
