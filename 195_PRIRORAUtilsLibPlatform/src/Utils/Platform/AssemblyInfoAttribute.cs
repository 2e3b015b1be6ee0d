using System;

namespace Utils.Platform
{
    /// <summary>
    /// Marker attribute with no state; the constructor argument is accepted and discarded.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        #region Constructors

        /// <summary>
        /// Creates an AssemblyInfoAttribute.
        /// </summary>
        /// <param name="str">a string to include in the binary</param>
        public AssemblyInfoAttribute(string str) {}

        #endregion
    }
}
