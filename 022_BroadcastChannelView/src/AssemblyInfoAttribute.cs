using System;
using System.Reflection;

[assembly: AssemblyVersion("3.2.8.50849")]

namespace BroadcastChannelView
{
    /// <summary>
    /// Attribute carrying a single informational string.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyInfoAttribute"/> class.
        /// </summary>
        /// <param name="str">The informational string.</param>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
