// Test classes run one after another: Mono can crash when several threads load assemblies at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
