/*
 * Declares an attribute whose constructor takes one string and neither stores nor uses it.
 */
namespace D64.ViewModels
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
