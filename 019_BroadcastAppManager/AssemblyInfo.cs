using System.Runtime.CompilerServices;

// The tests build the app's data root, assigner and start actions, which are internal.
[assembly: InternalsVisibleTo("BroadcastAppManager.Tests")]
