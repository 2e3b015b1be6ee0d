using System;

namespace OverviewScreen.Shared
{
    /// <summary>
    /// Used to expose assembly infos
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
