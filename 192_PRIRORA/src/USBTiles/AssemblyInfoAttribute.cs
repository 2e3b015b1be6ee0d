/*
 * An attribute whose constructor takes one string and does not store it.
 */
using System;

namespace USBTiles
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
