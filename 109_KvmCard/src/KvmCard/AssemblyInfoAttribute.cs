using System;

namespace KvmCard
{
	  /// <summary>
	  /// Custom defined attribute for containing the assembly information strings.
	  /// </summary>
	  internal class AssemblyInfoAttribute : System.Attribute
	  {
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="str">The assembly information string.</param>
		public AssemblyInfoAttribute(string str)
		{
		}
	  }
}
