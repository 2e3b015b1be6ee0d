using System;
using System.Linq;

namespace Diagnostics
{
    /// <summary>
    /// This is a dummy attribute that's used to extract information from the assemblies at post build time.
    /// </summary>
    // ReSharper disable once UnusedMember.Global - This is a dummy attribute that's used to extract information from the assemblies at post build time.
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
