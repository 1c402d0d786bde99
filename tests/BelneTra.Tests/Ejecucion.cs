using Xunit;

// The forms and the local servers the tests use are shared by the whole process: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
