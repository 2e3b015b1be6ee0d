/*
 * Declares an attribute taking one string argument, which the constructor discards.
 */
using System;

namespace Frontpanel.Broadcast
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
