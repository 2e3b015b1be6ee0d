/*
 * Attribute taking one string, which its constructor ignores and never stores.
 */
using System;

namespace IODevice.ClientControl
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
