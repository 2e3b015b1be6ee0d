using System;

namespace AccessControl
{
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The argument is accepted but not stored by this attribute.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
