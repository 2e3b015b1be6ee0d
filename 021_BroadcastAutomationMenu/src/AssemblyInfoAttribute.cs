/*
 * Attribute type that takes one string argument and keeps no state.
 */
namespace BroadcastAutomationMenu
{
	internal class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
