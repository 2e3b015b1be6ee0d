/*
 * Declares an internal attribute whose string constructor argument is accepted and then discarded.
 */
using System;

namespace DawControl
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
