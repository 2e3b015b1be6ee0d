/*
 * An attribute whose constructor accepts a string and stores nothing.
 */
using System;

namespace GUIFramework.Assigner.Meters
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str) { }
    }
}
