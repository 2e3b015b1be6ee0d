using System;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: CLSCompliant(false)]

[assembly: AssemblyTitle("Sync Card Manager")]
[assembly: AssemblyDescription("Sync Card Manager library")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Melvato Systems Limited")]
[assembly: AssemblyProduct("PRIRORA")]
[assembly: AssemblyCopyright("Copyright © 2003 Melvato Systems Ltd.  All rights reserved.")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Use the Build Process to update this number
[assembly: AssemblyVersion("3.2.8.50849")]

namespace SyncCard
{
	/// <summary>
	///     Assembly file info with SVN properties.
	/// </summary>
	internal class AssemblyInfoAttribute : Attribute
	{
		/// <summary>
		///		Promote some fields into file info.
		/// </summary>
		/// <param name="str">Date.</param>
		public AssemblyInfoAttribute(string str)
		{ }
	}
}
