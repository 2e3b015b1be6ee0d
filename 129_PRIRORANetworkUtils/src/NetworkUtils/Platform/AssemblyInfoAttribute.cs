/*
 * Attribute taking one string, which its constructor discards, so it holds nothing.
 */
using System.Runtime.CompilerServices;

namespace NetworkUtils.Platform
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
