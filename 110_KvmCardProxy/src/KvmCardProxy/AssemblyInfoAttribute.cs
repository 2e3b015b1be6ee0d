using System;

namespace KvmCardProxy
{
    /// <summary>
    ///   Carries source control information about the assembly.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The argument is accepted and discarded; the attribute only marks the assembly.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
