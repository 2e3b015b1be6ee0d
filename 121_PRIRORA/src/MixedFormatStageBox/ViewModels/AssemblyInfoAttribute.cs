/*
 * Attribute whose constructor accepts one string and keeps nothing from it.
 */
using System;

namespace MixedFormatStageBox.ViewModels
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
