/*
 * Attribute taking one string, which its constructor discards.
 */
using System;

namespace TempestEmberPlus
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
