/*
 * Declares an attribute that accepts one string argument and stores nothing from it.
 */
using System;

namespace Blacklight
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
