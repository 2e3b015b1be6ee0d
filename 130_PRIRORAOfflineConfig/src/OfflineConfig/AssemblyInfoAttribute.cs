/*
 * Declares an attribute taking a string that its constructor ignores.
 */
namespace OfflineConfig
{
	internal class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute( string str )
		{
		}
	}
}
