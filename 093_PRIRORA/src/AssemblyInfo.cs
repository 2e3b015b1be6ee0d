using System;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;

[assembly: AssemblyTitle("PRIRORA.GUICommon")]

[assembly: CLSCompliant(true)]

[assembly: ComVisible(false)]
[assembly: Guid("E3F551AC-B478-4e8c-A149-8C252735190F")]

#if DEBUG
[assembly: AssemblyConfiguration("Debug")]
#else
[assembly: AssemblyConfiguration("Release")]
#endif
