/*
 * Declares an attribute whose constructor accepts one string and stores nothing.
 */
using System;

namespace GenericDanteDevice
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
