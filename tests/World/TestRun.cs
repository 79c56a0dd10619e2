// The game runs on one thread: its databases, singletons and tweaks are shared statics, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
