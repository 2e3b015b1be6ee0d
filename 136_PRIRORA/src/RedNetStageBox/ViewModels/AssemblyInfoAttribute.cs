/*
 * Declares an attribute taking one string that it neither stores nor uses.
 */
namespace RedNetStageBox.ViewModels
{
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
