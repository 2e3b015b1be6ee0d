using System;

namespace SnmpService
{
	/// <summary>
	/// Takes a string and discards it; the attribute stores no data.
	/// </summary>
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
