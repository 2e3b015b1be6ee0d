using System.Runtime.CompilerServices;

// The tests build the app's assigner, groups, data root and initial assignments, which are internal.
[assembly: InternalsVisibleTo("BroadcastChannelView.Tests")]
