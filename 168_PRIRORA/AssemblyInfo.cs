using System.Runtime.CompilerServices;

// The tests drive the card object and its connection (internal) over an in-memory device.
[assembly: InternalsVisibleTo("SyncCard.Tests")]
