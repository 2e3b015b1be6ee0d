/*
 * Defines an attribute that takes one string argument and keeps nothing from it.
 */
namespace BulkIO
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
