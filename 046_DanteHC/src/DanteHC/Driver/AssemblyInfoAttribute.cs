/*
 * Attribute whose constructor accepts one string and discards it unstored.
 */
using System;

namespace DanteHC.Driver
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
