/*
 * Declares an attribute whose string constructor argument is accepted but never stored.
 */
using System;

namespace DanteDotNet.Diagnostics
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
