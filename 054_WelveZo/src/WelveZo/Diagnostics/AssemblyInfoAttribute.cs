using System;

namespace WelveZo.Diagnostics
{
    /// <summary>
    /// Assembly related helper attribute.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
