/*
 * An attribute type whose constructor takes a string and does not keep it.
 */
using System;

namespace AssignerService
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
