/*
 * Defines an attribute whose one string argument is accepted but never stored.
 */
using System;

namespace DraneNo.GenericControl
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
