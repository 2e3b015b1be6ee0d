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
		/// Named by the app manager (019); RalneRenInit.Init starts nothing for them.
		/// </summary>
		ApplicationLoggingMask		   = 0x0800,
		DatabaseLoggingMask			   = 0x1000,
		/// <summary>
		/// Named by the automation menu (021); RalneRenInit.Init starts nothing for them.
		/// </summary>
		SrcIncHeaders				   = 0x2000,
		CrashReportAdd				   = 0x4000,
		AssertStackTrace			   = 0x8000,
		OutputWindow				   = 0x10000,
		OutputConsole				   = 0x20000,
		/// <summary>
		/// Named by the setup menu (078); RalneRenInit.Init starts nothing for them.
		/// </summary>
		Console						   = 0x40000,
		TaskSystem					   = 0x80000,
		Telnet						   = 0x100000,
		WaitForDebugger				   = 0x200000,
		/// <summary>
		/// Named by the effects menu (024); RalneRenInit.Init starts nothing for them.
		/// </summary>
		Wpf							   = 0x400000,
		Windows						   = 0x800000,
		Logging						   = 0x1000000,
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
