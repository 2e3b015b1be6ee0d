/*
 * Declares an attribute whose constructor takes a string and does nothing with it.
 */
using System;

namespace DanteRedNetVendor.Device
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str)
        {
            
        }
    }
}
