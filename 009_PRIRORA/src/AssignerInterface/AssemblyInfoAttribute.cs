/*
 * An attribute that takes a single string argument and discards it.
 */
using System;

namespace AssignerInterface
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
