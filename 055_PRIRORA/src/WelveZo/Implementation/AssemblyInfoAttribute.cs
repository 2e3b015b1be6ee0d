/*
 * Declares an attribute whose constructor accepts a string but stores nothing.
 */
namespace WelveZo.Implementation
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
