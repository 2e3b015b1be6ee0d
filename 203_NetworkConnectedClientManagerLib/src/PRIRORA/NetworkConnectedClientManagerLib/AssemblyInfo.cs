using System.Runtime.CompilerServices;

// The tests give the connected clients their own connection manager.
[assembly: InternalsVisibleTo("NetworkConnectedClientManagerLib.Tests")]
