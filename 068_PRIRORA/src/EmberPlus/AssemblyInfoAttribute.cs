/*
 * Declares an internal attribute whose constructor takes a string and keeps nothing from it.
 */
#pragma warning disable RECS0154 // Parameter is never used

namespace EmberPlus
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
		public AssemblyInfoAttribute(string str) { }
	}
}
