using Xunit;

// One game at a time: each test owns the process's window, GL context and controller.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
