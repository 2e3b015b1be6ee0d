/*
 * Declares an internal attribute whose one string argument is ignored.
 */
namespace Blacklight.GenericControl
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string value)
        {
        }
    }
}
