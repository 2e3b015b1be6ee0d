/*
 * Sets the assembly version and declares an attribute whose constructor does not keep its string
 * argument.
 */
using System;
using System.Reflection;

[assembly: AssemblyVersion("3.2.8.50849")]
namespace AutomationMenu.ViewModels
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
