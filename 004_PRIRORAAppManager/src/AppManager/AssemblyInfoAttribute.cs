/*
 * Declares an attribute whose constructor accepts a string and discards it.
 */
using System;

namespace AppManager
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
