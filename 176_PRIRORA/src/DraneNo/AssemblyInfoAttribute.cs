/*
 * Declares an attribute whose constructor takes a string and discards it.
 */
using System;

namespace DraneNo
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
