/*
 * Defines an attribute that accepts a string and keeps nothing of it.
 */
namespace TalbeVik.Platform
{
    using System;

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
