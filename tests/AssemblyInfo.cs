using Xunit;

// The tests that make a MonoGame device or game share one process-wide SDL and GL state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
