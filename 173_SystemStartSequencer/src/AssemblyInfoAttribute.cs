/*
 * Attribute with one string argument, which its constructor ignores.
 */
namespace SystemStartSequencer
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {}
    }
}
