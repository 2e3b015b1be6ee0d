using System.Runtime.CompilerServices;

// The tests make tag view models through their internal factory, as the tagging context does.
[assembly: InternalsVisibleTo("IONet.ViewModels.Tests")]
