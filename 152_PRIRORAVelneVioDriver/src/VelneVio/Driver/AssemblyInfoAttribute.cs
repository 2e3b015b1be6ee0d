/*
 * Declares an internal attribute whose constructor takes one string.
 */
namespace VelneVio.Driver
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
