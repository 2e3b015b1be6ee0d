using System.Runtime.CompilerServices;

// The tests build the app's groups, data root and initial assignments, which are internal.
[assembly: InternalsVisibleTo("BroadcastEffectsMenu.Tests")]
