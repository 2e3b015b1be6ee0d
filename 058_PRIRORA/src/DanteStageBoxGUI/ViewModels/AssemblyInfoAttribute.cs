/*
 * Attribute whose constructor takes a string and keeps nothing from it.
 */
using System;

namespace DanteStageBoxGUI.ViewModels
{
	class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
