/*
 * Sets assembly-wide metadata (title, description, product, COM visibility, type-library identity
 * and version numbers) through attributes, and declares an internal attribute type whose
 * constructor accepts a string but keeps nothing.
 */
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("AssignerGroups.GenericFunction")]
[assembly: AssemblyDescription("Generic Function for group selection")]
[assembly: AssemblyCompany("Northwind Systems")]
[assembly: AssemblyProduct("AssignerGroups")]
[assembly: AssemblyCopyright("Copyright ©  2018")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: ComVisible(false)]
[assembly: Guid("c293e4a8-a9b8-40df-88ca-0eccb06eff56")]
[assembly: AssemblyVersion("3.2.8.50849")]
[assembly: AssemblyFileVersion("3.2.8.50849")]

namespace AssignerGroups.GenericFunction
{
    class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
