/*
 * Declares an attribute whose constructor takes a string and discards it.
 */
using System;

namespace GPIO32.Driver
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) {}
    }
}
