/*
 * Defines an internal attribute whose constructor accepts one string but never stores it.
 */
namespace EventManagement
{
    using System;

	internal class AssemblyInfoAttribute : Attribute
	{   public AssemblyInfoAttribute(string str)
		{   }
	}
}
