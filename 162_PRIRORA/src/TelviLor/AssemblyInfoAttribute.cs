/*
 * An attribute that takes a string argument but does not keep it.
 */
using System;

namespace TelviLor
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
