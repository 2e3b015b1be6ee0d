/*
 * Declares an attribute type whose constructor takes a single string argument.
 */
using System;

namespace StatusStrip
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str)
        {

        }
    }
}
