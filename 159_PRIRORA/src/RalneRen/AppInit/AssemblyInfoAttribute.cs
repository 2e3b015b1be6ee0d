/*
 * Attribute that takes one string argument, which its constructor ignores.
 */
using System;

namespace RalneRen.AppInit
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str)
        {
        }

    }
}
