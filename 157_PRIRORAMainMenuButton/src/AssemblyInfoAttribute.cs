using System;

namespace PRIRORA.MainMenuButton
{
    /// <summary>
    /// Accepts a string argument and keeps nothing from it.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
