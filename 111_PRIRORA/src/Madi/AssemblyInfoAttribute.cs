/*
 * Declares an internal attribute whose one string argument is ignored.
 */
using System;

namespace Madi
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(String str)
		{
		}
	}
}
