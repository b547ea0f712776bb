using Xunit;

// The managers are static and WinForms wants one thread at a time: the tests run one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
