/*
 * Declares an attribute that accepts a string argument and keeps nothing from it.
 */
using System;

namespace DraneNo.IODevice
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
