using System;

namespace NetworkUtils
{
    /// <summary>
    /// Dummy AssemblyInfoAttribute used by EmbeddedVersion
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// AssemblyInfoAttribute
        /// </summary>
        /// <param name="str"></param>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
