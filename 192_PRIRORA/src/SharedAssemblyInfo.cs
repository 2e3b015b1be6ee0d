using System.Reflection;

#if AXCLobFirmware

[assembly: AssemblyDescription("AXCLiteConsole")]
[assembly: AssemblyProduct("AXCLobFirmware")]

#endif

#if AXCSoloFirmware

[assembly: AssemblyDescription("AXCSoloConsole")]
[assembly: AssemblyProduct("AXCSoloFirmware")]

#endif

#if AXCScreenFirmware

[assembly: AssemblyDescription("AXCScreenConsole")]
[assembly: AssemblyProduct("AXCLobScreenFirmware")]

#endif

#if AXCDisplayPanelFirmware

[assembly: AssemblyDescription("AXCDisplayPanelConsole")]
[assembly: AssemblyProduct("AXCDisplayPanelFirmware")]
#endif

#if AXC24FaderFirmware

[assembly: AssemblyDescription("AXCFader24PatchPanelConsole")]
[assembly: AssemblyProduct("AXCFader24PatchPanelFirmware")]

#endif

#if AXCReservedFirmware

[assembly: AssemblyDescription("AXCReservedConsole")]
[assembly: AssemblyProduct("AXCReservedFirmware")]

#endif

#if GPIFirmware

[assembly: AssemblyDescription("AXC40ButtonGPIConsole")]
[assembly: AssemblyProduct("AXC40ButtonGPI")]

#endif

#if AXCClassicFaderFirmware

[assembly: AssemblyDescription("AXCClassicFaderConsole")]
[assembly: AssemblyProduct("AXCClassicFaderFirmware")]

#endif

#if AXTFirmware

[assembly: AssemblyDescription("AXFootswitchConsole")]
[assembly: AssemblyProduct("AXFootswitchFirmware")]

#endif

#if AXFirmware

[assembly: AssemblyDescription("AXButtonsFirmwareConsole")]
[assembly: AssemblyProduct("AXButtonsFirmware")]

#endif

#if AXThinFirmware

[assembly: AssemblyDescription("AXThinButtonsFirmwareConsole")]
[assembly: AssemblyProduct("AXThinButtonsFirmware")]

#endif

#if AXRFirmware

[assembly: AssemblyDescription("AXRotaryStripConsole")]
[assembly: AssemblyProduct("AXRotaryStripFirmware")]

#endif

#if AXRBFirmware

[assembly: AssemblyDescription("AXRBColourWheelConsole")]
[assembly: AssemblyProduct("AXRBColourWheelFirmware")]

#endif

#if AXSFirmware

[assembly: AssemblyDescription("AXMomentaryButtonsFirmwareConsole")]
[assembly: AssemblyProduct("AXMomentaryButtonsFirmware")]

#endif

#if AXTSFirmware

[assembly: AssemblyDescription("AXMomentaryFootswitchConsole")]
[assembly: AssemblyProduct("AXMomentaryFootswitchFirmware")]

#endif

#if PSDebugFirmware

[assembly: AssemblyDescription("AXTDebugConsole")]
[assembly: AssemblyProduct("AXTDebug")]

#endif

#if AXOFirmware

[assembly: AssemblyDescription("AXOFiftyFaderConsole")]
[assembly: AssemblyProduct("AXOFiftyFaderFirmware")]

#endif
