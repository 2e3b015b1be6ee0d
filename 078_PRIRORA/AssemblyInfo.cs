using System.Runtime.CompilerServices;

// The tests build the app's groups and its screen page menu, which are internal.
[assembly: InternalsVisibleTo("BroadcastSetupMenu.Tests")]
