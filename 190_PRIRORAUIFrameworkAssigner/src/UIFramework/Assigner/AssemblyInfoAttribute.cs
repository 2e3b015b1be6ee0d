using System;

namespace UIFramework.Assigner
{
    /// <summary>Attribute that takes a single string argument.</summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The argument is accepted and discarded; nothing is stored from it.
        /// </summary>
        public AssemblyInfoAttribute(string str) { }
    }
}
