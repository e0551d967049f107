using Xunit;

// The app keeps its container, main thread and Application.Current in statics, as on a device: one start at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
