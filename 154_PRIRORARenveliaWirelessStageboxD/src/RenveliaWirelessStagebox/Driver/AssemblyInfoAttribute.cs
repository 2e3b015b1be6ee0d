/*
 * Declares an attribute type that takes one string argument when applied.
 */
using System;

namespace RenveliaWirelessStagebox.Driver
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
