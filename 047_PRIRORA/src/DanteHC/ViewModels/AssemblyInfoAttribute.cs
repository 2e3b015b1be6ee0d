/*
 * Declares an attribute that takes one string argument and keeps nothing of it.
 */
namespace DanteHC.ViewModels
{
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
