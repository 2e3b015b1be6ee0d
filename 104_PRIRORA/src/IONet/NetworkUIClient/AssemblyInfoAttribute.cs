/*
 * Declares an attribute that accepts a string argument and discards it.
 */
using System;

namespace IONet.NetworkUIClient
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
