/*
 * Declares an assembly-level attribute whose one string argument the constructor ignores.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DanteDotNet
{
    [AttributeUsage(AttributeTargets.Assembly)]
    internal class AssemblyInfoAttribute: Attribute
    {
        public AssemblyInfoAttribute(string str) {}
    }
}
