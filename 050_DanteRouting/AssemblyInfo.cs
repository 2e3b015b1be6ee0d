using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DanteRouting.Tests")]
