/*
 * Declares an attribute taking one string argument, which it discards.
 */
using System;
namespace Effects.AssignerConfig
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
