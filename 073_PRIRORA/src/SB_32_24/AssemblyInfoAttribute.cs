/*
 * Declares an attribute that takes one string, which its constructor does not store.
 */
using System;

namespace SB_32_24
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
