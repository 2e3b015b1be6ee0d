/*
 * Defines an attribute whose string argument is accepted but never stored.
 */
using System;

namespace IONet.Views
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {

        }
    }
}
