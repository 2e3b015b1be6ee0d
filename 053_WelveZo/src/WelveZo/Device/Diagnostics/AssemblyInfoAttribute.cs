/*
 * Declares an attribute whose constructor takes one string argument.
 */
using System;

namespace WelveZo.Device.Diagnostics
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
