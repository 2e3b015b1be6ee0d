/*
 * An attribute whose constructor takes one string argument and keeps nothing of it.
 */
#pragma warning disable 1591
namespace AssignerGroups
{
	internal class AssemblyInfoAttribute :
		System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
#pragma warning restore 1591
