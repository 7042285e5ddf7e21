using Xunit;

// The app keeps its state in statics (DataHolder) and runs on one stand-in device at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
