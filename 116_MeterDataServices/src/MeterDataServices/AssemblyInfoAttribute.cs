using System;
namespace MeterDataServices
{
    /// <summary>
    /// The constructor argument is accepted and discarded; this attribute stores no value.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str)
        {
        }
    }
}
