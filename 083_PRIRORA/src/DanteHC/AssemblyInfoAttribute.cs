namespace DanteHC
{
    using System;

    /// <summary>
    /// Allows the string to be embedded in the assembly.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The argument is accepted and discarded; the attribute keeps no state.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
