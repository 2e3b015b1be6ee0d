using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DraneNo.IODevice.Routing.Tests")]
