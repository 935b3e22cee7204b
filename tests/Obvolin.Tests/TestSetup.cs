using Xunit;

// The windows share Mono's one GUI thread state, the registry and static licence fields: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]
