using System;
using System.Reflection;
using System.Resources;

using PRIRORA.ModalDialogLib.Network;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyVersion("3.2.8.50849")]
[assembly: AssemblyTitle("ModalDialog.Network")]
[assembly: AssemblyDescription("Network components of Modal Dialog system")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("AlreVel")]
[assembly: AssemblyProduct("ModalDialog.Network")]
[assembly: AssemblyCopyright("Copyright © AlreVel 2011")]

// Project-wide assembly attributes
[assembly: AssemblyInfo("ML White Board PC Screen")]

namespace PRIRORA.ModalDialogLib.Network
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
