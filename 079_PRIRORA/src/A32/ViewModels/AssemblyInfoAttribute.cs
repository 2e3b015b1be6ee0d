/*
 * Defines an internal attribute that takes one string argument and keeps no state.
 */
using System;
namespace A32.ViewModels
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
