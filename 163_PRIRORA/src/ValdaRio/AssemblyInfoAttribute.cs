/*
 * Declares an internal attribute that accepts one string argument and stores nothing.
 */
namespace ValdaRio
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
