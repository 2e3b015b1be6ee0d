/*
 * Sets up the optional platform components selected by a RalneRenInitFlags bit set. Each flag on
 * its own constructs its viewer or helper, and the created viewers are not kept in any field here.
 * Only the software updater is stored, so SetControlSoftwareUpdatersVersionDataName works only
 * after Init has run with the ControlSoftwareUpdater flag.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using ConsoleNameConfiguration = PRIRORA.NetworkUtils.Platform.HostNameUtils;
using PRIRORA.RalneRen.Platform.DisplayStrings;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UtilsLib;
using RalneRen.Platform;
using System.Diagnostics;

namespace PRIRORA.RalneRen.Platform
{
	public static class RalneRenInit
	{
		#region Public methods

		/// <summary>
		/// Flags are tested in a fixed order; for example, the settings viewer setup runs before
		/// the hardware configuration store is initialised.
		/// </summary>
		public static void Init(RalneRenInitFlags initOptions)
		{
			if (initOptions.HasFlag(RalneRenInitFlags.SettingsViewer))
			{
				new SystemSettingsViewer();
				ChannelNameDisplayStringInit.Init();
				DisplayAsDelayUnitConverterHelper.RegisterWithSettingsViewerAndHelper();
			}
			if (initOptions.HasFlag(RalneRenInitFlags.CapabilitiesViewer))
			{
				new SystemCapabilitiesViewer();
			}
			if (initOptions.HasFlag(RalneRenInitFlags.PathNumMapViewer))
			{
				new PRIRORA.RalneRen.Platform.PathNumberMapViewer.PathNumMapViewer();
			}
			if (initOptions.HasFlag(RalneRenInitFlags.PhysicalModelViewer))
			{
				new PhysicalModelSettingViewer();
			}
			if (initOptions.HasFlag(RalneRenInitFlags.ControlSoftwareUpdater))
			{
				controlSoftwareUpdater = new global::RalneRen.Platform.SoftwareUpdateExtension();
			}
			// If both the master and slave store flags are set, master wins, because the slave
			// case is only reached through the else branch.
			if (initOptions.HasFlag(RalneRenInitFlags.HardwareConfigurationStoreMaster))
			{
				ConsoleHardwareConfigStore.Initialise(true);
			}
			else if (initOptions.HasFlag(RalneRenInitFlags.HardwareConfigurationStoreSlave))
			{
				ConsoleHardwareConfigStore.Initialise(false);
			}
			if (initOptions.HasFlag(RalneRenInitFlags.ConnectivityModeViewer))
			{
				new ConnectivityModeSettingViewer();
				new ConnectionActiveSettingViewer();
				new AppNetworkModeSettingsViewer(AssignerFunctionLocation.Ned);
			}
			if (initOptions.HasFlag(RalneRenInitFlags.ConsoleNameConfiguration))
			{
				Singleton<ConsoleNameConfiguration>.Instance.Initialise();
			}
			if (initOptions.HasFlag(RalneRenInitFlags.ConsoleNameViewer))
			{
				new ConsoleNameSettingViewer();
			}
			if (initOptions.HasFlag(RalneRenInitFlags.DanteOwnershipNameViewer))
			{
				new DanteOwnershipNameSettingViewer();
			}
		}

		/// <summary>
		/// Without an earlier Init that set the updater flag, the name is only logged as an error
		/// and no update starts.
		/// </summary>
		public static void SetControlSoftwareUpdatersVersionDataName(string name)
		{
			if (controlSoftwareUpdater != null)
			{
				controlSoftwareUpdater.StartUpdateWithVersionData(name);
			}
			else
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "ControlSoftwareUpdater has not been initialised - so the version data name cannot be changed to \"{0}\"", name);
			}
		}

		#endregion

		#region Private members

        /// <summary>
        /// Stays null until Init sees the ControlSoftwareUpdater flag; a later Init with that flag
        /// replaces it.
        /// </summary>
        private static global::RalneRen.Platform.SoftwareUpdateExtension controlSoftwareUpdater;

        private static SeverityTraceSource traceSource = new SeverityTraceSource("RalneRenInit", SourceLevels.Information);

		#endregion
	}
}
