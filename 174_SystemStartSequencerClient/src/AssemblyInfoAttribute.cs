#region Using directives

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

#if !Platform_Windows_CF
using System.Runtime.Versioning;
#endif

#endregion Using directives

#if REQUIRE_UNMANAGEDCODE_TAGS
[assembly: UnmanagedCode]
#endif

#if REQUIRE_CLSCOMPLIANT_TAGS
[assembly: CLSCompliant(true)]
#endif

#if !Platform_Windows_CF

#if REQUIRE_SECURITY_TAGS
[assembly: AllowPartiallyTrustedCallers()]
[assembly: SecurityTransparent()]
#endif

#if !REMOTE_CLIENTS && DEBUGGING_TAGS && PRIRORA_Release
[assembly: Debuggable(DebuggableAttribute.DebuggingModes.IgnoreSymbolStoreSequencePoints)]
#else
#if DEBUGGING_TAGS && PRIRORA_Release
[assembly: Debuggable(DebuggableAttribute.DebuggingModes.IgnoreSymbolStoreSequencePoints)]
#else
#if DEBUGGING_TAGS
[assembly: Debuggable(
	DebuggableAttribute.DebuggingModes.Default | DebuggableAttribute.DebuggingModes.DisableOptimizations |
	DebuggableAttribute.DebuggingModes.IgnoreSymbolStoreSequencePoints | DebuggableAttribute.DebuggingModes.EnableEditAndContinue)]
#else
[assembly: Debuggable(
	DebuggableAttribute.DebuggingModes.Default | DebuggableAttribute.DebuggingModes.DisableOptimizations)]
#endif
#endif
#endif

#endif

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//

class AssemblyInfoAttribute : Attribute
{
	public AssemblyInfoAttribute(String str)
	{
	}
}
