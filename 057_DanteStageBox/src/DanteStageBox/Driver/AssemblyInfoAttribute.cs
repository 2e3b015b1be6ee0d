/*
 * Attribute taking one string that its constructor neither checks nor stores.
 */
using System;

namespace DanteStageBox.Driver
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
