/*
 * Declares an internal attribute taking one string argument, which its constructor keeps nowhere,
 * so the attribute carries no data.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace UIFramework
{
    /// <summary>
    /// Additional assembly attributes.
    /// </summary>
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
