using System.Reflection;
using PRIRORA.UtilsLib;

using System;

[assembly: AssemblyTitle("AssignerNetworked")]
[assembly: AssemblyCopyright("Copyright © 2005 - 11 by Example Developer. All rights reserved.")]

// Version information for an assembly consists of the following four values:
//
//    Major Version
//    Minor Version 
//    Build Number
//    Revision
//

[assembly: AssemblyVersion("3.2.8.50849")]

namespace PRIRORA.AssignerNetworked.Properties
{
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
