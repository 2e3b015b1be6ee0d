using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DraneNo.Tests")]
