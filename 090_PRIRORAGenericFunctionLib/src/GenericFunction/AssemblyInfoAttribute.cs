/*
 * An attribute that takes one string argument but does not store it.
 */
using System;

namespace GenericFunction
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
