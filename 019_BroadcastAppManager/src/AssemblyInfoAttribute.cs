/*
 * Declares an attribute whose constructor accepts a string and keeps nothing from it.
 */
using System;

namespace BroadcastAppManager
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
