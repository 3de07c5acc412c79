using Xunit;

// The stand-ins are chosen through process-wide environment variables and the GUI panels share
// static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
