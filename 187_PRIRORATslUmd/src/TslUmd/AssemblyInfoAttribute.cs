/*
 * Declares an assembly-level attribute whose constructor ignores its string argument.
 */
namespace TslUmd
{
    [System.AttributeUsage(System.AttributeTargets.Assembly)]
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
