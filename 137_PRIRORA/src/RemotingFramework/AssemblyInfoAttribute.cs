/*
 * Defines an internal attribute that accepts a string and discards it.
 */
using System;

namespace RemotingFramework
{
	internal class AssemblyInfoAttribute: Attribute
	{
		/// <summary>
		/// The argument is not stored.
		/// </summary>
		public AssemblyInfoAttribute(string str) {}
	}
}
