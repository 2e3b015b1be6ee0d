using System.Reflection;

[assembly: AssemblyProduct("Tempest 4000")]
[assembly: AssemblyCopyright("Copyright © 2019 Contoso")]

[assembly: AssemblyVersion("3.2.8.50849")]
