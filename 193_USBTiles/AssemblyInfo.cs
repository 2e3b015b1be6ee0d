using System.Runtime.CompilerServices;

// The tests build the broadcast tiles (internal) on a tile manager of their own.
[assembly: InternalsVisibleTo("USBTiles.Broadcast.Tests")]
