using System.Runtime.CompilerServices;

// The tests build packets with the internal writer that the mock UDP server uses.
[assembly: InternalsVisibleTo("TslUmd.Tests")]
