using System;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using PRIRORA.DraneNo.IODevice;

[assembly: AssemblyTitle("")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Northwind Audio")]
[assembly: AssemblyProduct("NetIO v3.2")]
[assembly: AssemblyCopyright("Copyright © 2018 Northwind Audio")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: AssemblyVersion("3.2.8.50849")]
[assembly: AssemblyInformationalVersion("3.2.0-master.1.4eade418.0")]
[assembly: AssemblyFileVersion("3.2.8.50849")]

// ReSharper disable once CheckNamespace

namespace D64.Driver
{
    /// <summary>
    /// The constructor discards its argument, so applying this attribute records only its presence
    /// and not the string.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {            
        }
    }


}
