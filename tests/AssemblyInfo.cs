using Xunit;

// The tests share the process's environment (IXLEREX_SERVER) and the AutoCAD stand-in's one application; they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
