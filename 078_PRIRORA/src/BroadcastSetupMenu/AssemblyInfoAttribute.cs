/*
 * Declares an assembly-level attribute whose constructor accepts a string and keeps nothing from
 * it.
 */
using System.Windows;
using BroadcastSetupMenu;
[assembly: AssemblyInfo(@"$Id: $")]

namespace BroadcastSetupMenu
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
