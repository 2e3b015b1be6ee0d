/*
 * Declares an attribute that takes a string argument and discards it.
 */
namespace GraphicsAssigner
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
