/*
 * Defines an attribute whose constructor takes a string and keeps nothing.
 */
namespace DanteRedNetVendor.Implementation
{
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
