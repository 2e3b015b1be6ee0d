/*
 * Declares an assembly attribute, allowed once per assembly and not inherited, that takes a string
 * and keeps nothing.
 */
using System;

namespace RalneRen
{
	//////////////////////////////////////////////////////////////////////////
	// Internal
	//////////////////////////////////////////////////////////////////////////
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str) { }
	}
}
