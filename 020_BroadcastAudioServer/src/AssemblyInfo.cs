using System;
using System.Reflection;
using System.Runtime.InteropServices;
using PRIRORA.UtilsLib.AssemblyRefs;

#if ! DotNet40
using System.Security;
#endif

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("BroadcastAudioServer")]
[assembly: AssemblyProduct("BroadcastAudioServer")]

[assembly: Guid("AFA572F8-65EF-4C39-8FA2-9DDA6ECC0345")]

[assembly: AssemblyVersion("3.2.8.50849")]

[assembly: AssemblyFileVersion("3.2.8.50849")]
[assembly: AssemblySoftwareKey("Harrier NI")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.AudioConfigurationManager.Server.exe")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.CodecManager.Server.exe")]

[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.Commeasurer.Commeasure.exe")]

[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.ConsoleLauncher.exe")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.DspCardWebConfigurator.Server.exe")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.DspFirmwareUpdateTool.exe")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.EtherSound.Interpreter.Server.exe")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.GpioConfigurationManager.Server.exe")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.GpioManager.Server.exe")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.IdServer.exe")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.InstallerTasks.ConfigurationManager.exe")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.IpcTool.exe")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.ManagementServer.exe")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.MixerManager.Server.exe")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.NetAudio.Server.exe")]
[assembly: AssemblySoftwareVersionRequired("3.2.0.0", "PRIRORA.ScriptManager.Server.exe")]

#if ! DotNet40
[assembly: AllowPartiallyTrustedCallersAttribute]
#endif

[assembly: BroadcastAudioServer.AssemblyInfo("Server")]
