using Xunit;

// The tests share the stand-in tuner devices, the registry and the loopback ports.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
