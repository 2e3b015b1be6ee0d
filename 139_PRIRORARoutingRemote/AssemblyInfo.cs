using System.Runtime.CompilerServices;

// The tests work out the routing actions through the internal routing properties.
[assembly: InternalsVisibleTo("Routing.Remote.Tests")]
