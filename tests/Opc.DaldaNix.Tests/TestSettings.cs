using Xunit;

// The tests run one after another: under Mono the test host was seen to abort now and then when the test classes
// started in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
