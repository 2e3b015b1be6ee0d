using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using KvmCardProxy;

[assembly: AssemblyTitle("KvmCardProxy")]
[assembly: AssemblyDescription("Implementation of KVM Card Proxy")]
[assembly: AssemblyProduct("KvmCardProxy")]

[assembly: ComVisible(false)]
// The following GUID is used to identify the ID of the typelib if this project is exposed to COM
[assembly: Guid("6b623096-acb5-4e5d-8984-127ebfc93311")]
[assembly: AssemblyVersion("3.2.8.50849")]
[assembly: AssemblyInfoAttribute("$HeadURL$")]
