/*
 * Attribute whose constructor takes a string and keeps nothing of it.
 */
using System;


namespace ValdaRio.Platform
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) // dummy class
        {
        }
    }
}
