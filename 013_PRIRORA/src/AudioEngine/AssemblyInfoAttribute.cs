/*
 * Attribute whose constructor takes one string and keeps nothing.
 */
using System;

namespace AudioEngine
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
