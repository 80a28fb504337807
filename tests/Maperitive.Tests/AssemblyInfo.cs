using Xunit;

// The tests redirect the process-wide console and current directory.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
