using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DraneNo.Tests")]
[assembly: InternalsVisibleTo("DraneNo.IODevice.Tests")]
[assembly: InternalsVisibleTo("GenericDanteDevice.Tests")]
[assembly: InternalsVisibleTo("RedNetStageBox.Tests")]
