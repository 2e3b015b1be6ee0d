using System;

using System.Reflection;

using System.Runtime.InteropServices;

using PRIRORA.GenericFunctionLib;

using PRIRORA.NetworkTypes;

// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("instrumentServerCli")]
[assembly: AssemblyDescription("Merc Instrument Server Command Line Client")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Northwind Sound Co")]
[assembly: AssemblyProduct("MERCURY")]
[assembly: AssemblyCopyright("Copyright (c) Northwind Sound Co 2017. All rights reserved.")]
[assembly: AssemblyTrademark("Northwind Sound Co")]
[assembly: AssemblyCulture("")]

// Version numbers used for the assembly manifest
[assembly: AssemblyVersion(ProductFamilyBuild.Number + "." + ProductFirmware.Release + "." + ProductFirmware.FeatureVer + "." +
                           ProductFirmware.hotfixVer)]

[assembly: AssemblyFileVersion(ProductFamilyBuild.Number + "." + ProductFirmware.Release + "." + ProductFirmware.FeatureVer + "." +
                               ProductFirmware.hotfixVer)]
[assembly: NetVersion(ProductFamilyBuild.Number + "." + ProductFirmware.Release + "." + ProductFirmware.FeatureVer + "." + ProductFirmware.StreamingBuildNo)]

[assembly: ProductVersion(ProductFamilyBuild.Number + "." + ProductFirmware.Release + "." + ProductFirmware.FeatureVer + "." +
                          ProductFirmware.hotfixVer)]

// Setting ComVisible to false makes the types in this assembly not visible
// to COM components.  If you need to access a type in this assembly from
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(true)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("6A8729D7-807D-46AC-BABE-D015B4F3EC7C")]

[assembly: ConnectivityDiscovery.AssemblyInfo("PRIRORA.Connectivity.Component.Rev:3.2.8.2921")]

namespace ConnectivityDiscovery
{
    #region DLL subset version info

    /// <summary>
    /// Marker applied once at assembly level to carry a component revision string. The constructor
    /// discards its argument, so the text survives only as constructor data in the assembly
    /// metadata and can be read back only from there.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    internal class AssemblyInfoAttribute : Attribute
    {
        /// <summary>
        /// The argument is not stored, so no property exposes it. Any reader has to take it from
        /// the attribute's recorded constructor arguments.
        /// </summary>
        public AssemblyInfoAttribute(string str)
        {
        }
    }

    #endregion
}
