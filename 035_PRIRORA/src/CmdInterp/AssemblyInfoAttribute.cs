/*
 * Attribute that takes a string argument and keeps none of it.
 */
using System;

namespace CmdInterp
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute( string str )
        {
        }
    }
}
