/*
 * Declares an internal attribute type built from a single string argument.
 */
using System;

namespace RedNetStageBox.Driver
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
