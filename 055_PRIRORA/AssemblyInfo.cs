using System.Runtime.CompilerServices;

// The tests decode composed payloads through the internal decoder that MessageHandler uses.
[assembly: InternalsVisibleTo("WelveZo.Implementation.Tests")]
