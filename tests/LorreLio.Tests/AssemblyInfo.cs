// Each device test runs a phone process beside an in-process server: two at a time suit a two-core machine.
[assembly: Xunit.CollectionBehavior(MaxParallelThreads = 2)]
