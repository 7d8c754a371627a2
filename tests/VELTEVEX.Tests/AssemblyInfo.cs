using Xunit;

// The game keeps its services, scene and database in static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
