using System.Runtime.CompilerServices;

// The tests build the app's data root, assigner and groups, which are internal.
[assembly: InternalsVisibleTo("BroadcastAutomationMenu.Tests")]
