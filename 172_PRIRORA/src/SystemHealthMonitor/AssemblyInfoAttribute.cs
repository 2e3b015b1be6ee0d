/*
 * Declares an internal attribute that takes one string and keeps nothing from it.
 */
namespace SystemHealthMonitor
{
    using System;

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
