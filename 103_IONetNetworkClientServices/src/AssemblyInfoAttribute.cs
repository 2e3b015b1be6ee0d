/*
 * Defines an attribute that accepts one string argument and stores nothing.
 */
using System;

namespace IONet.NetworkClientServices
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
