/*
 * Attribute whose constructor takes a string and discards it; it stores nothing.
 */
using System;

namespace UIFramework.Assignment
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute( string str )
        {}
        
    }
}
