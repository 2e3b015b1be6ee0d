/*
 * An attribute whose constructor accepts a string and keeps nothing.
 */
namespace AssignerClient
{
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        { }
    }
}
