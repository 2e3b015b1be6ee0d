/*
 * Defines an attribute whose one string argument is accepted but not stored.
 */
using System;

namespace MixedFormatStageBox
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
