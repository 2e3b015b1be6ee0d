/*
 * Declares an internal attribute whose constructor accepts a string and discards it.
 */
using System;

namespace DisplayUtils
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str)
        {
        }
    }
}
