/*
 * Builds the assigner layout for the connectivity screen: one control tree with three top-level
 * controls plus a nested group of 25 controls, and one function tree whose "MainRemote" slot holds
 * either the Main or the Remote function set. BuildControlGroups and BuildFunctionGroups only
 * create groups. BuildHelperFunctions subscribes to the connectivity mode setting. On each mode
 * change, the handler picks the set again through SelectConfig and swaps it into the root function
 * group, found through the GroupManager singleton. The same choice rule therefore decides the set
 * at build time and later at run time.
 */
using System;

using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UtilsLib;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
	/// <summary>
	/// The mode handler finds the root function group again by RootFunctionGroupId instead of
	/// holding a reference. The control location from the constructor is the only per-instance
	/// state.
	/// </summary>
	public class ConnectivityGroups: GroupBuilder
	{
		public ConnectivityGroups(AssignerControlLocation controlsLocation): base()
		{
			// Passed to every ControlGroup built in JoinStore; the function groups are built
			// without it.
			reasonCache = controlsLocation;
		}

		protected override void BuildControlGroups()
		{
			JoinStore();
		}

		protected override void BuildFunctionGroups()
		{
			EnableStub();
		}

		protected override void BuildHelperFunctions()
		{
			// From here on, every change of the connectivity mode rebuilds the MainRemote slot
			// through UnregisterAddin.
			ConnectivityModeSettingViewer.TheSettingsViewer.CurrentMode.ValueChanged += UnregisterAddin;
		}

		private void JoinStore()
		{
			// The root uses the static id, so it matches RootControlGroupId. The three controls
			// added next sit outside the nested group.
			ControlGroup parentControlGroup = new ControlGroup(RootControlGroupId, reasonCache);

			parentControlGroup.AddControl("SelectMainSurfaceMode");
			parentControlGroup.AddControl("SelectRemoteSurfaceMode");
			parentControlGroup.AddControl("HideButton");

			// The nested group holds 25 controls in order, and both function sets in EnableStub
			// also hold 25 entries. Shared entries line up: the adapter configuration list is 7th
			// and the Lan adapter name is 10th here, as AdaptersList and Lan AdapterSelection are
			// 7th and 10th in each set.
			ControlGroup mainRemoteGroup = new ControlGroup("MainRemoteGroup",
				AssignerRegularity.FullLocal, 0, 0, reasonCache);
			parentControlGroup.AddControlGroup(mainRemoteGroup);

			mainRemoteGroup.AddControl("ConsolePassword");
			mainRemoteGroup.AddControl ("RemoteConnections");
			mainRemoteGroup.AddControl ("ConnectionCommandInput");
			mainRemoteGroup.AddControl ("EnableAutoAuthorise");
			mainRemoteGroup.AddControl ("TargetIPAddress");
			mainRemoteGroup.AddControl ("AudioServerPort");
			mainRemoteGroup.AddControl ("System.FullAdapterConfigurationList");
			mainRemoteGroup.AddControl ("System.FullAdapterConnectionList");
			mainRemoteGroup.AddControl ("System.HasActiveControl");

			mainRemoteGroup.AddControl ("System.Lan.SelectedAdapterName");
			mainRemoteGroup.AddControl ("System.OcpPrimary.SelectedAdapterName");
			mainRemoteGroup.AddControl ("System.OcpSecondary.SelectedAdapterName");
			mainRemoteGroup.AddControl ("System.DantePrimary.SelectedAdapterName");
			mainRemoteGroup.AddControl ("System.DanteSecondary.SelectedAdapterName");
			mainRemoteGroup.AddControl ("System.StudioIntegration.SelectedAdapterName");

			mainRemoteGroup.AddControl ("System.MainEnginePrimary");
			mainRemoteGroup.AddControl ("System.MainEngineSecondary");
			mainRemoteGroup.AddControl ("System.BackupEnginePrimary");
			mainRemoteGroup.AddControl ("System.BackupEngineSecondary");

			mainRemoteGroup.AddControl ("System.MainEnginePrimaryIpSettings");
			mainRemoteGroup.AddControl ("System.MainEngineSecondaryIpSettings");
			mainRemoteGroup.AddControl ("System.BackupEnginePrimaryIpSettings");
			mainRemoteGroup.AddControl ("System.BackupEngineSecondaryIpSettings");

			// These are the 24th and 25th controls, the same positions as the two "Sync Remote
			// Front Panel" entries with dbIndex 1 and 2 at the end of the Main set.
			mainRemoteGroup.AddControl ("SyncToRemote1");
			mainRemoteGroup.AddControl ("SyncToRemote2");
		}

		private void EnableStub()
		{
			FunctionGroup parentFunctionGroup = new FunctionGroup(RootFunctionGroupId);

			parentFunctionGroup.AddFunction("Connectivity Main", location: AssignerFunctionLocation.HiddenLocal);
			parentFunctionGroup.AddFunction("Connectivity Remote", location: AssignerFunctionLocation.HiddenLocal);
			parentFunctionGroup.AddFunction("Connectivity Hide", location: AssignerFunctionLocation.StartupPartner);

			// Only the set chosen at build time is attached, under the alias MainRemote.
			// UnregisterAddin later replaces it through the same alias, so the two strings must
			// stay equal.
			parentFunctionGroup.AddFunctionGroup(SelectConfig(),
				aliasGroup: "MainRemote");

			// Remote set, used in every mode except Standard. NoFunctionId entries fill slots that
			// have no function here, which brings the set to 25 entries like the Main set. Adding
			// or removing one shifts every later entry.
			FunctionGroup previousMessageFunctionGroup = new FunctionGroup(previousMessage,
				AssignerRegularity.HiddenLocal, 0, 0);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);

			previousMessageFunctionGroup.AddFunction("FrontPanelServerList", location: AssignerFunctionLocation.HiddenLocal);
			previousMessageFunctionGroup.AddFunction("FrontPanelConnectivityCommand", location: AssignerFunctionLocation.HiddenLocal);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction("IpForIInformationPort", location: AssignerFunctionLocation.HiddenLocal);
			previousMessageFunctionGroup.AddFunction("BroadcastAudioServerIInformationPort",
				location: AssignerFunctionLocation.HiddenLocal);
			previousMessageFunctionGroup.AddFunction("AdaptersList", location: AssignerFunctionLocation.HiddenLocal);
			previousMessageFunctionGroup.AddFunction("AdaptersConnectionStatusList", location: AssignerFunctionLocation.HiddenLocal);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction("Lan AdapterSelection", location: AssignerFunctionLocation.HiddenLocal);
			// The remaining 15 placeholders cover positions 11 to 25, where the Main set lists the
			// other adapter selections, the DSP status and address entries and the two sync
			// entries.
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			previousMessageFunctionGroup.AddFunction(NoFunctionId);
			
			// Main set, used when the mode is Standard. Most entries use StartupPartner, while the
			// adapter lists and Lan AdapterSelection stay HiddenLocal as in the Remote set.
			FunctionGroup firstCategoryGroup = new FunctionGroup(firstCategory, AssignerRegularity.HiddenLocal, 0, 0);
			firstCategoryGroup.AddFunction("Connectivity Server Password", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("AudioServerClientList", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("AudioServerConnectivityCommand", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("Auto Accept Slot", AssignerRegularity.FullFunction, 1, null,
				AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction(NoFunctionId);
			firstCategoryGroup.AddFunction("BroadcastAudioServer-PRIRORA.NetworkDatabaseLib.IInformationService",
				AssignerRegularity.HiddenRemote, location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("AdaptersList", location: AssignerFunctionLocation.HiddenLocal);
			firstCategoryGroup.AddFunction("AdaptersConnectionStatusList", location: AssignerFunctionLocation.HiddenLocal);

			firstCategoryGroup.AddFunction("DspConnectionPermitted", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("Lan AdapterSelection", location: AssignerFunctionLocation.HiddenLocal);
			firstCategoryGroup.AddFunction("OcpPrimary AdapterSelection", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("OcpSecondary AdapterSelection", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("DantePrimary AdapterSelection", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("DanteSecondary AdapterSelection", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("StudioIntegration AdapterSelection", location: AssignerFunctionLocation.StartupPartner);

			firstCategoryGroup.AddFunction("MainDspConnected.Primary", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("MainDspConnected.Secondary", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("BackupDspConnected.Primary", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("BackupDspConnected.Secondary", location: AssignerFunctionLocation.StartupPartner);

			firstCategoryGroup.AddFunction("MainDspIpAddress.Primary", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("MainDspIpAddress.Secondary", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("BackupDspIpAddress.Primary", location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("BackupDspIpAddress.Secondary", location: AssignerFunctionLocation.StartupPartner);

			// The same function name appears twice and is told apart only by dbIndex 1 and 2.
			firstCategoryGroup.AddFunction("Sync Remote Front Panel", dbIndex: 1, location: AssignerFunctionLocation.StartupPartner);
			firstCategoryGroup.AddFunction("Sync Remote Front Panel", dbIndex: 2, location: AssignerFunctionLocation.StartupPartner);
		}

		/// <summary>
		/// Handles a mode change and ignores both arguments. It builds an id from the newly chosen
		/// name with HiddenLocal, 0, 0, the same regularity and numbers both sets were created
		/// with, and swaps it into the MainRemote alias of the root function group. Example:
		/// switching from Standard to any other mode makes SelectConfig return
		/// MainRemoteGroup.Remote, so the Remote set replaces the Main one.
		/// </summary>
		void UnregisterAddin(object captionSet, EventArgs urlInitialized)
		{
			FunctionGroupId newConfig = new FunctionGroupId(SelectConfig(),
				AssignerRegularity.HiddenLocal, 0, 0);

			Singleton<GroupManager>.Instance
				.FindFunctionGroup(RootFunctionGroupId).Swap("MainRemote", newConfig);
		}

		private string SelectConfig()
		{
			// Any mode other than Standard selects the Remote set; only Standard selects Main.
			if(ConnectivityModeSettingViewer.TheSettingsViewer.CurrentMode.GetValue() != ConnectivityMode.Standard)
			{
				return previousMessage;
			}
			return firstCategory;
		}

		/// <summary>
		/// UnregisterAddin relies on RootFunctionGroupId equalling the id used to create the root
		/// in EnableStub, because that is how it finds the group again.
		/// </summary>
		public static readonly ControlGroupId RootControlGroupId = new ControlGroupId("ConnectivityControls", AssignerRegularity.FullLocal, 0, 0);

		public static readonly FunctionGroupId RootFunctionGroupId = new FunctionGroupId("ConnectivityFunctions", AssignerRegularity.HiddenLocal, 0, 0);

		/// <summary>
		/// Names of the two function sets, the only values SelectConfig returns. Both start with
		/// the name of the nested control group, MainRemoteGroup.
		/// </summary>
		const string firstCategory = "MainRemoteGroup.Main";
		const string previousMessage = "MainRemoteGroup.Remote";

		readonly AssignerControlLocation reasonCache;
	}
}
