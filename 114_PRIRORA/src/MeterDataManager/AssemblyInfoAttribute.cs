using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MeterDataManager;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
#if Tempest
[assembly: AssemblyTitle("TeMPEST MeterDataManager")]
#else
[assembly: AssemblyTitle("MeterDataManager")]
#endif
[assembly:AssemblyDescription("System meter data management and re-distribution")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.

[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM

#if Tempest
[assembly: Guid("294AE698-F2D8-49A5-A017-EE9667E87D5D")]
#else
[assembly: Guid("D4FD5B65-218C-4b62-AB1C-63ABC5BB2CD0")]
#endif

[assembly: CLSCompliant(true)]
[assembly: AssemblyInfo("TrimBuildDir=data")]

namespace MeterDataManager
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string info)
		{
		}
	}
}
