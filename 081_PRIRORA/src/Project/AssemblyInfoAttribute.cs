/*
 * Attribute that takes one string argument, which the constructor ignores.
 */
namespace Project
{
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
            
        }
    }
}
