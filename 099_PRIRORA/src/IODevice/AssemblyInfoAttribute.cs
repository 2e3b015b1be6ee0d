/*
 * Declares an attribute whose constructor takes a string and ignores it.
 */
namespace IODevice
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
