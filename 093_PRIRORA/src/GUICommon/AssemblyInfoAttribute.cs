/*
 * Empty attribute whose constructor ignores its string argument.
 */
using System;

namespace GUICommon
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
