/*
 * Sets the assembly title and version, and defines an attribute that discards its string argument.
 */
using System;
using System.Reflection;

[assembly: AssemblyTitle ("")]
[assembly: AssemblyVersion("3.2.8.50849")]

namespace ConsoleRouting
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
