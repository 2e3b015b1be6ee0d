using System.Runtime.CompilerServices;

// The tests check the update file verification that the software update functions use.
[assembly: InternalsVisibleTo("RalneRen.Platform.Tests")]
