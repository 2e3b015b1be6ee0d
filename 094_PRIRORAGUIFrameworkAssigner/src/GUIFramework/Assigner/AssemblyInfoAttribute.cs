/*
 * Attribute class whose only member is a constructor taking one string.
 */
using System;

namespace GUIFramework.Assigner
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
