using Xunit;

// The windows under test share one X display and the statics of their programs.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
