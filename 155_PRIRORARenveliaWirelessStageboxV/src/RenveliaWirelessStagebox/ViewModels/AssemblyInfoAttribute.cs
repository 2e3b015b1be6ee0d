/*
 * Declares an attribute with a single string constructor argument, which is not stored.
 */
namespace RenveliaWirelessStagebox.ViewModels
{
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) {}
    }
}
