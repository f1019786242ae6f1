using Xunit;

// Mono's loader can crash when test classes load the client's assemblies on parallel threads
// (a segfault in mono_assembly_load_reference), so the classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
