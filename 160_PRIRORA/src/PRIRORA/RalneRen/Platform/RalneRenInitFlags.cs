using System;

namespace PRIRORA.RalneRen.Platform
{
	/// <summary>
	/// A bitmap specifying which versions of common code to initialize for a process.
	/// </summary>
	[Flags]
	public enum RalneRenInitFlags
	{
		/// <summary>
		/// Each value is a distinct bit so flags can be combined with bitwise OR.
		/// </summary>
		SettingsViewer                 = 0x0001,
		CapabilitiesViewer             = 0x0002,
		PathNumMapViewer               = 0x0004,
		PhysicalModelViewer			   = 0x0008,
		ControlSoftwareUpdater		   = 0x0010,
		/// <summary>
		/// Master and Slave are separate bits, so nothing here stops both being set together.
		/// </summary>
		HardwareConfigurationStoreMaster        = 0x0020,
		HardwareConfigurationStoreSlave        = 0x0040,
		ConnectivityModeViewer		   = 0x0080,
		ConsoleNameConfiguration	   = 0x0100,
		ConsoleNameViewer			   = 0x0200,
		DanteOwnershipNameViewer	   = 0x0400,
		/// <summary>
		/// Named by the app manager (019), whose steps and libraries read none of the viewers above: they start nothing.
		/// </summary>
		ApplicationLoggingMask		   = 0,
		DatabaseLoggingMask			   = 0,
		/// <summary>
		/// Named by the automation menu (021): starts the settings viewer, whose timecode frame rate its cue view models
		/// (015) and whose licence its status strip (167) read.
		/// </summary>
		SrcIncHeaders				   = SettingsViewer,
		/// <summary>
		/// Named by the automation menu (021): starts the path number map viewer, whose display numbers its store/recall
		/// and crossfade filters (196) read.
		/// </summary>
		CrashReportAdd				   = PathNumMapViewer,
		/// <summary>
		/// Named by the automation menu (021): loads the hardware configuration store as a slave (it waits for the file
		/// the console writes), whose tiles its store/recall and crossfade filters (196) read.
		/// </summary>
		AssertStackTrace			   = HardwareConfigurationStoreSlave,
		/// <summary>
		/// Named by the automation menu (021): starts the connectivity mode, connection active and app network mode
		/// viewers, which its status strip's groups (167) read.
		/// </summary>
		OutputWindow				   = ConnectivityModeViewer,
		/// <summary>
		/// Named by the automation menu (021): starts nothing; the four names above start all that its steps read.
		/// </summary>
		OutputConsole				   = 0,
		/// <summary>
		/// Named by the setup menu (078): starts the settings viewer, whose meter colour breaks, Dante and licence
		/// settings its pages (150, 151) and status strip (167) read, and the capabilities viewer, whose model its
		/// showfiles page (196) and options view (150) read.
		/// </summary>
		Console						   = SettingsViewer | CapabilitiesViewer,
		/// <summary>
		/// Named by the setup menu (078): starts the path number map viewer, whose display numbers its event views (150)
		/// read, and the physical model viewer, which its connectivity settings (196) read.
		/// </summary>
		TaskSystem					   = PathNumMapViewer | PhysicalModelViewer,
		/// <summary>
		/// Named by the setup menu (078): loads the hardware configuration store as a slave, whose tiles and screens its
		/// hardware config page (151) reads.
		/// </summary>
		Telnet						   = HardwareConfigurationStoreSlave,
		/// <summary>
		/// Named by the setup menu (078): starts the connectivity mode, connection active and app network mode viewers,
		/// which its status strip's and access control's groups (167, 002) and its page disabler read.
		/// </summary>
		WaitForDebugger				   = ConnectivityModeViewer,
		/// <summary>
		/// Named by the effects menu (024): starts the settings viewer, whose licence its status strip (167) and whose
		/// meter colour breaks its meters (095) read.
		/// </summary>
		Wpf							   = SettingsViewer,
		/// <summary>
		/// Named by the effects menu (024): starts the path number map viewer, whose display numbers its rack slots'
		/// routing (067, 196) reads.
		/// </summary>
		Windows						   = PathNumMapViewer,
		/// <summary>
		/// Named by the effects menu (024): starts the connectivity mode, connection active and app network mode viewers,
		/// which its status strip's and access control client's groups (167, 002) read.
		/// </summary>
		Logging						   = ConnectivityModeViewer,
		/// <summary>
		/// Named by the front panel (025), which starts all but the assigner client's initialisation (it is an assigner
		/// server).
		/// </summary>
		AssignerClientInitialisation   = 0x2000000,
		/// <summary>
		/// Named by the front panel (025) and the channel view (022): the flags that can run together in one process,
		/// every flag above but DanteOwnershipNameViewer. Its viewer makes the same "ConsoleNameSetting" viewer control as
		/// ConsoleNameViewer's, which the assigner refuses twice; neither viewer's TheSettingsViewer is read by the
		/// front panel, the channel view or their libraries, and neither of them owns Dante devices, so the plain
		/// console name viewer stays.
		/// </summary>
		All							   = 0x3FFFFFF & ~DanteOwnershipNameViewer,
	}
}
