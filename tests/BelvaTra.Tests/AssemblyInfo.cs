using Xunit;

// The MainForm tests share bralerio.ini and Selection/ beside the program.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
