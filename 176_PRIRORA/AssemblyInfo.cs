using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DraneNo.Tests")]
[assembly: InternalsVisibleTo("DraneNo.IODevice.Tests")]
