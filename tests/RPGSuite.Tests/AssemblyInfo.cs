using Xunit;

// The stand-in player and the cloud library keep static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
