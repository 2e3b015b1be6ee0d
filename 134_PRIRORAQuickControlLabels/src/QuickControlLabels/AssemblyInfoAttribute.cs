/*
 * Attribute that accepts one string argument, which its constructor ignores.
 */
using System;

namespace QuickControlLabels
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
