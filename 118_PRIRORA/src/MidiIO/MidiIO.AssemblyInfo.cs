using System;
using System.Reflection;

[assembly: AssemblyTitleAttribute("MidiIO")]
[assembly: AssemblyProductAttribute("MidiIO")]
[assembly: AssemblyTrademarkAttribute("")]
[assembly: AssemblyDescriptionAttribute("")]
[assembly: AssemblyVersionAttribute("3.2.8.50849")]

namespace MidiIO
{
    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
