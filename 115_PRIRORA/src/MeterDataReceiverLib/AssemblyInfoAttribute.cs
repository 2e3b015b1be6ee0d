/*
 * An attribute whose constructor accepts a string and keeps nothing.
 */
using System;

namespace MeterDataReceiverLib
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute( String str )
        {
        }
    }
}
