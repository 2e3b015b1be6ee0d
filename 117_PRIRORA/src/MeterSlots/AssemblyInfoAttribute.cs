/*
 * Declares an attribute taking one string argument, which its constructor discards.
 */
using System;

namespace MeterSlots
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
