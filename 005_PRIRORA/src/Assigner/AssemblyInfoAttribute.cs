/*
 * Attribute taking one string argument that its constructor ignores; nothing is stored.
 */
using System;

namespace Assigner
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) {}
    }
}
