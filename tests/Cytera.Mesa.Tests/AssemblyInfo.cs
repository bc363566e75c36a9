using Xunit;

// Tests that create controls share the one WinForms driver: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
