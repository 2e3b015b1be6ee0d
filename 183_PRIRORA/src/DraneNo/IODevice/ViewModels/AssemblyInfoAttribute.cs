/*
 * Attribute that takes a string argument, which its constructor discards.
 */
namespace DraneNo.IODevice.ViewModels
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
