using AccessControl;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("AccessControl")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Example Consoles Ltd")]
[assembly: AssemblyProduct("SacSoftware SEM")]
[assembly: AssemblyInfo("AccessControl")]
[assembly: AssemblyCopyright("Copyright © 2012 Example Consoles Ltd")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("3.2.8.50849")]
[assembly: AssemblyFileVersion("3.2.8.50849")]
