/*
 * Attribute whose constructor takes a string and discards it.
 */
using System;

namespace SB_32_24.ViewModels
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
