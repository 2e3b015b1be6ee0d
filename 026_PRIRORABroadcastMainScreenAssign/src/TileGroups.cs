/*
 * Builds the assigner group definitions for the broadcast main-screen tiles by overriding the four
 * GroupBuilder build steps. Each override calls a fixed sequence of builders, and some builders
 * run once per tile type from the two static tile-type lists. On the control side, it creates
 * function-panel control hierarchies for every bay and every strip, each ending in a fixed 12-slot
 * layout of MainTsi controls padded with dummy entries. On the function side, it builds master and
 * focus fader setup groups, each with a nested group attached at a named swap point. The static
 * SwapInMonitorSection goes through the GroupManager singleton to put a monitor section's function
 * group into the shared master-tile swap point.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UtilsLib;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
	public partial class TileGroups : GroupBuilder
	{
		const string stripFPPrefix = "ChanTile.StripFP.";
		const string stripFaderFPPrefix = "ChanTile.StripFaderFP.";
		const string controlTileContextPrefix = "ControlTile.Context.";
		const string focusFaderFPPrefix = "BroadcastMasterTile.FocusFaderFP.";
		const string masterFaderFPPrefix = "BroadcastMasterTile.MasterFaderFP.";
		const int functionPanelColumnCount = 4;
		const int functionPanelRowCount = 2;
		const int functionPanelPageSize = 10;

		/// <summary>
		/// The constructor does no work. Groups are produced only when the GroupBuilder base calls
		/// the protected Build overrides.
		/// </summary>
		public TileGroups()
		{
		}

		/// <summary>
		/// Runs at any time after the groups exist. It derives the Control-regularity group id for
		/// the section, looks up the shared "MasterShared.Functions" group in the GroupManager
		/// singleton, and swaps that id in at the master-tile monitor swap point. The lookup uses
		/// panelGroupsAssigner, so the shared group must already be registered under exactly that
		/// id.
		/// </summary>
		public static void SwapInMonitorSection(MonitorSectionId monitorSection)
		{
			FunctionGroupId functionGroup = GetFunctionGroup_MonitorSection(monitorSection);
			Singleton<GroupManager>.Instance.FindFunctionGroup(panelGroupsAssigner).Swap(monitorSectionSwapPoint_masterTile, functionGroup);
		}
		
		/// <summary>
		/// Id of the shared master function group that SwapInMonitorSection looks up. It uses
		/// GenericFunction regularity with both numbers at 0, the same values as the layout
		/// specifier in BuildGroups_faderSetupFunctions.
		/// </summary>
		static readonly FunctionGroupId panelGroupsAssigner = new FunctionGroupId("MasterShared.Functions", AssignerRegularity.GenericFunction, 0, 0);
		/// <summary>
		/// Swap-point name passed to Swap. It has to equal the name the swap point was given when
		/// the shared group was assembled, or the swap has no matching target.
		/// </summary>
		static readonly string monitorSectionSwapPoint_masterTile = "monitorSectionSwapPoint_masterTile";

		/// <summary>
		/// Base name for per-section monitor groups. Sections are told apart only by the regular
		/// number, not by the name.
		/// </summary>
		static readonly string functionGroup_monitorSection = "MasterShared.Functions.Monitor";

		/// <summary>
		/// Tile types that get both per-type control builders and per-type function builders. The
		/// loops walk this list in order, so ChanTile is always built before BroadcastMasterTile.
		/// </summary>
		static readonly List<TileType> modifierTileTypes = new List<TileType>
		{
			TileType.ChanTile, TileType.BroadcastMasterTile
		};

		/// <summary>
		/// Function-panel tile types. ConnectWindow, ViewReference and SaveResource each run once
		/// per entry, in list order.
		/// </summary>
		static readonly List<TileType> functionPanelTileTypes = new List<TileType>
		{
			TileType.FocusFaderFunctionPanel, TileType.MasterFaderFunctionPanel
		};

		/// <summary>
		/// Control groups are built in a fixed order. Bay function-panel controls come first, then
		/// strip function-panel controls, then the remaining shared builders. After that comes a
		/// CloseDatabase/ListActivator pair for each modifier tile type, then ConnectWindow for
		/// each function-panel tile type, and TCR power tile groups last.
		/// </summary>
		protected override void BuildControlGroups()
		{
			BuildGroups_FPControls();
			BuildGroups_StripFPControls();
			AllocateMenu();
			OrderOutline();

			foreach(TileType tileType in modifierTileTypes)
			{
				CloseDatabase(tileType);
				ListActivator(tileType);
			}

			foreach(TileType tileType in functionPanelTileTypes)
				ConnectWindow(tileType);

			BuildTcrPowerTileGroups();
		}
		
		static readonly string[] controlEndings = { "Trk", "Track Arm" };
		static readonly string[] functionEndings = { "Auto", "Auto Set" };

		/// <summary>
		/// Converts the section enum's integer value to a regular number with
		/// AssignerRegularityHelper.ToRegular, using Control regularity. It pairs that number with
		/// the fixed monitor group name and 0 as the last field. Passing the same section always
		/// yields the same id, which is what lets SwapInMonitorSection target a group built under
		/// that id.
		/// </summary>
		static FunctionGroupId GetFunctionGroup_MonitorSection(MonitorSectionId monitorSection)
		{
			int regular = AssignerRegularityHelper.ToRegular(AssignerRegularity.Control, (int)monitorSection);
			return new FunctionGroupId(functionGroup_monitorSection, AssignerRegularity.Control, regular, 0);
		}

		/// <summary>
		/// Same mapping as the overload above, but the caller supplies the group name. The regular
		/// number still depends only on the section, so two names for one section differ by name
		/// alone.
		/// </summary>
		static FunctionGroupId GetFunctionGroup_MonitorSection(MonitorSectionId monitorSection, string groupName)
		{
			int regular = AssignerRegularityHelper.ToRegular(AssignerRegularity.Control, (int)monitorSection);
			return new FunctionGroupId(groupName, AssignerRegularity.Control, regular, 0);
		}
		
		/// <summary>
		/// Function groups are built in a fixed sequence. Master tile groupings come first, then
		/// the fader setup groups. For each modifier tile type, BuildSharedTileFunctions runs
		/// before UncheckWindow. Each function-panel tile type gets ViewReference and then
		/// SaveResource.
		/// </summary>
		protected override void BuildFunctionGroups()
		{
			GenerateMasterTileGroupings();
			
			BuildGroups_faderSetupFunctions();
			
			IncreaseDirectory();
		
			QuoteCommand();
			TestRegistry();
			GenerateUserKeySelectionGroupings();

			JoinSymbol();
			DisposePlugin();

			ReplaceComponent();
			UnregisterEmulator();

			RegisterPackage();

			foreach(TileType tileType in modifierTileTypes)
			{
				BuildSharedTileFunctions(tileType);
				UncheckWindow(tileType);
			}

			RemoveTreeNode();

			NavigateDockingPane();

			foreach(TileType tileType in functionPanelTileTypes)
			{
				ViewReference(tileType);
				SaveResource(tileType);
			}
		}

		/// <summary>
		/// Builds two parallel sets of fader setup groups, one for the master fader and one for the
		/// focus fader. In each set, the top group holds a mode-on function plus a second entry,
		/// and nests its "Off" group under a named swap point. A separate "On" group is built with
		/// two setup entries, under the same base name plus ".On".
		/// </summary>
		void BuildGroups_faderSetupFunctions()
		{
			// Every group in this method shares this GenericFunction/0/0 specifier. Their ids
			// therefore differ only by name, e.g. "MasterFaderSetupFunctions" versus
			// "MasterFaderSetupFunctions.Off".
			FunctionGroupSpecifier panelGroupsLayout = new FunctionGroupSpecifier(AssignerRegularity.GenericFunction, 0, 0);

			FunctionGroup releaseGroup = new FunctionGroup(panelGroupsLayout.ToFunctionGroupId("MasterFaderSetupFunctions"));
			releaseGroup.AddFunction("SelectMasterFaderSetupModeOn", null, null, null, AssignerFunctionLocation.MCU);
			// The second slot of the master setup group holds NoFunctionId rather than a named
			// function. The group still has two direct entries before the swap point.
			releaseGroup.AddFunction(NoFunctionId);

			FunctionGroup off = new FunctionGroup(panelGroupsLayout.ToFunctionGroupId("MasterFaderSetupFunctions.Off"));
			// The Off group is attached under "MasterFaderSetupSwapPoint" before its own functions
			// are added. It ends up with a call-path entry followed by a setup entry.
			releaseGroup.AddFunctionGroup(off, "MasterFaderSetupSwapPoint");
			off.AddFunction("MasterFaderCallPath", null, null, null, AssignerFunctionLocation.MCU);
			off.AddFunction("MasterFaderSetup", null, null, null, AssignerFunctionLocation.MCU);

			// The On group holds two entries, the same number as Off.
			FunctionGroup on = new FunctionGroup(panelGroupsLayout.ToFunctionGroupId("MasterFaderSetupFunctions.On"));
			on.AddFunction("MasterFaderSetup", null, null, null, AssignerFunctionLocation.MCU);
			on.AddFunction("MasterFaderSetup", null, null, null, AssignerFunctionLocation.MCU);

			FunctionGroup focusFader = new FunctionGroup(panelGroupsLayout.ToFunctionGroupId("FocusFaderSetupFunctions"));
			focusFader.AddFunction("SelectFocusFaderSetupModeOn", null, null, null, AssignerFunctionLocation.MCU);
			focusFader.AddFunction("FocusFaderLockState", null, null, null, AssignerFunctionLocation.MCU);

			FunctionGroup off_1 = new FunctionGroup(panelGroupsLayout.ToFunctionGroupId("FocusFaderSetupFunctions.Off"));
			// Mirrors the master-fader layout. The focus setup group nests its Off group under
			// "FocusFaderSetupSwapPoint", and its second direct entry is FocusFaderLockState
			// instead of NoFunctionId.
			focusFader.AddFunctionGroup(off_1, "FocusFaderSetupSwapPoint");
			off_1.AddFunction("FocusFaderCallPath", null, null, null, AssignerFunctionLocation.MCU);
			off_1.AddFunction("FocusFaderSetup", null, null, null, AssignerFunctionLocation.MCU);

			FunctionGroup on_1 = new FunctionGroup(panelGroupsLayout.ToFunctionGroupId("FocusFaderSetupFunctions.On"));
			on_1.AddFunction("FocusFaderSetup", null, null, null, AssignerFunctionLocation.MCU);
			on_1.AddFunction("FocusFaderSetup", null, null, null, AssignerFunctionLocation.MCU);
		}

		/// <summary>
		/// The selection builders run in a fixed order: OpenDockingPane, then CloseSelection, then
		/// the strip function-panel main sections.
		/// </summary>
		protected override void BuildSelectionFunctions()
		{
			OpenDockingPane();
			CloseSelection();
			BuildGroups_stripFpMainSections();
		}

		protected override void BuildHelperFunctions()
		{
			DeployBookmark();
		}
		
		/// <summary>
		/// For every bay group and every FunctionPanelControlGroupType value, builds a
		/// BayFPControls → Section → Page chain of MCU control groups. It then hangs one strip
		/// group under the page for each strip in that bay's 16-strip range. The group name carries
		/// the control-group type name, e.g. "BayFPControls.Encoder".
		/// </summary>
		void BuildGroups_FPControls()
		{
			// Passing null for both range bounds requests every BayGroup specifier.
			IEnumerable<ControlGroupSpecifier> mainScreenSpecifiersFromBay = GetControlGroupSpecifiers(AssignerRegularity.BayGroup, null, null, 0, null);
			
			foreach(ControlGroupSpecifier mainScreenSpecifier in mainScreenSpecifiersFromBay)
			{
				foreach(FunctionPanelControlGroupType functionPanelControlGroupType in Enum.GetValues(typeof(FunctionPanelControlGroupType)))
				{
					string functionPanelControlGroupTypeString = functionPanelControlGroupType.ToString();
					ControlGroup mainScreenfunctionPanelControlsGroup = new ControlGroup(mainScreenSpecifier.ToControlGroupId("BayFPControls."+functionPanelControlGroupTypeString), AssignerControlLocation.MCU);
					ControlGroup mainScreenfunctionPanelControlsSectionGroup = new ControlGroup(mainScreenSpecifier.ToControlGroupId("BayFPControlsSection."+functionPanelControlGroupTypeString), AssignerControlLocation.MCU);
					mainScreenfunctionPanelControlsGroup.AddControlGroup(mainScreenfunctionPanelControlsSectionGroup);
					ControlGroup mainScreenfunctionPanelControlsPageGroup = new ControlGroup(mainScreenSpecifier.ToControlGroupId("BayFPControlsPage."+functionPanelControlGroupTypeString), AssignerControlLocation.MCU);
					mainScreenfunctionPanelControlsSectionGroup.AddControlGroup(mainScreenfunctionPanelControlsPageGroup);

					// Bay regulars are treated as 1-based, with 16 strips per bay. Regular 1 gives
					// strips 1–16, and regular 3 gives (3−1)·16+1 = 33 through 33+16−1 = 48.
					int startOfRange = (mainScreenSpecifier.Regular-1) * 16 + 1;
					IEnumerable<ControlGroupSpecifier> tileScreenSpecifiersVisibleInMainScreen = 
						GetControlGroupSpecifiers(AssignerRegularity.StripGroup, startOfRange, startOfRange + 16 - 1, 0, null);
					foreach(ControlGroupSpecifier tileScreenSpecifier in tileScreenSpecifiersVisibleInMainScreen)
					{
						// Each strip's group id comes from the strip's own specifier, not the
						// bay's. This way, the same strip seen under different control-group types
						// gets distinct ids through the name suffix.
						ControlGroup mainScreenfunctionPanelControlsStripGroup = new ControlGroup(tileScreenSpecifier.ToControlGroupId("BayFPControlsStrip."+functionPanelControlGroupTypeString), AssignerControlLocation.MCU);
						mainScreenfunctionPanelControlsPageGroup.AddControlGroup(mainScreenfunctionPanelControlsStripGroup);

						// Every case adds exactly 12 entries, with dummies filling the unused
						// positions. Switches: Title at 0, the top-left switch and label at 1–2,
						// EncoderPress at 4, and the bottom switches and labels at 8–11. Encoder
						// and Fader: the encoder at 3 and the fader backstop at 7. PathLabel: only
						// Title at 0.
						switch(functionPanelControlGroupType)
						{
							case FunctionPanelControlGroupType.Switches:
								mainScreenfunctionPanelControlsStripGroup.AddControl("ChanTile.StripFP.FPAdaptor.Title", null, null, null, AssignerControlLocation.MainTsi);
								mainScreenfunctionPanelControlsStripGroup.AddControl("ChanTile.StripFP.FPAdaptor.TopLeftSwitch", null, null, null, AssignerControlLocation.MainTsi);
								mainScreenfunctionPanelControlsStripGroup.AddControl("ChanTile.StripFP.FPAdaptor.TopLeftLabel", null, null, null, AssignerControlLocation.MainTsi);
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddControl("ChanTile.StripFP.FPAdaptor.EncoderPress", null, null, null, AssignerControlLocation.MainTsi);
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddControl("ChanTile.StripFP.FPAdaptor.BottomLeftSwitch", null, null, null, AssignerControlLocation.MainTsi);
								mainScreenfunctionPanelControlsStripGroup.AddControl("ChanTile.StripFP.FPAdaptor.BottomLeftLabel", null, null, null, AssignerControlLocation.MainTsi);
								mainScreenfunctionPanelControlsStripGroup.AddControl("ChanTile.StripFP.FPAdaptor.BottomRightSwitch", null, null, null, AssignerControlLocation.MainTsi);
								mainScreenfunctionPanelControlsStripGroup.AddControl("ChanTile.StripFP.FPAdaptor.BottomRightLabel", null, null, null, AssignerControlLocation.MainTsi);
								break;
							// Uses the StripFP control names. The Fader case below has the
							// identical layout but the StripFaderFP names.
							case FunctionPanelControlGroupType.Encoder:
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddControl("ChanTile.StripFP.FPAdaptor.Encoder", null, null, null, AssignerControlLocation.MainTsi);
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddControl("ChanTile.StripFP.FPAdaptor.FaderBackstop", null, null, null, AssignerControlLocation.MainTsi);
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								break;
							case FunctionPanelControlGroupType.Fader:
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddControl("ChanTile.StripFaderFP.FPAdaptor.Encoder", null, null, null, AssignerControlLocation.MainTsi);
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddControl("ChanTile.StripFaderFP.FPAdaptor.FaderBackstop", null, null, null, AssignerControlLocation.MainTsi);
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								break;
							// The title comes from the StripFaderFP adaptor, unlike the Switches
							// title, which comes from StripFP. The remaining 11 slots are dummies.
							case FunctionPanelControlGroupType.PathLabel:
								mainScreenfunctionPanelControlsStripGroup.AddControl("ChanTile.StripFaderFP.FPAdaptor.Title", null, null, null, AssignerControlLocation.MainTsi);
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								mainScreenfunctionPanelControlsStripGroup.AddDummyControl();
								break;
							// Reached only if the enum gains a value with no layout here. The
							// assert fires, and the strip group has already been added to the page
							// with no controls in it.
							default: 
								PriroraAssert.Assert(false);
								break;
						}					
					}
				}
			}
		}
		
		/// <summary>
		/// Builds the same per-type control hierarchy for every strip group, with no bay range
		/// filtering. The chain is one level deeper: StripFPControls → Section → SubSection → Page.
		/// The controls go straight into the page, so each strip has one page per control-group
		/// type.
		/// </summary>
		void BuildGroups_StripFPControls()
		{
			// The null bounds select every StripGroup specifier, so this covers all strips
			// regardless of which bay they belong to.
			IEnumerable<ControlGroupSpecifier> tileScreenSpecifiersFromBay = GetControlGroupSpecifiers(AssignerRegularity.StripGroup, null, null, 0, null);
			
			foreach(ControlGroupSpecifier tileScreenSpecifier in tileScreenSpecifiersFromBay)
			{
				foreach(FunctionPanelControlGroupType functionPanelControlGroupType in Enum.GetValues(typeof(FunctionPanelControlGroupType)))
				{
					string functionPanelControlGroupTypeString = functionPanelControlGroupType.ToString();
					ControlGroup tileScreenfunctionPanelControlsGroup = new ControlGroup(tileScreenSpecifier.ToControlGroupId("StripFPControls."+functionPanelControlGroupTypeString), AssignerControlLocation.MCU);
					ControlGroup tileScreenfunctionPanelControlsSectionGroup = new ControlGroup(tileScreenSpecifier.ToControlGroupId("StripFPControlsSection."+functionPanelControlGroupTypeString), AssignerControlLocation.MCU);
					tileScreenfunctionPanelControlsGroup.AddControlGroup(tileScreenfunctionPanelControlsSectionGroup);
					ControlGroup tileScreenfunctionPanelControlsSubSectionGroup = new ControlGroup(tileScreenSpecifier.ToControlGroupId("StripFPControlsSubSection."+functionPanelControlGroupTypeString), AssignerControlLocation.MCU);
					tileScreenfunctionPanelControlsSectionGroup.AddControlGroup(tileScreenfunctionPanelControlsSubSectionGroup);
					ControlGroup tileScreenfunctionPanelControlsPageGroup = new ControlGroup(tileScreenSpecifier.ToControlGroupId("StripFPControlsPage."+functionPanelControlGroupTypeString), AssignerControlLocation.MCU);
					tileScreenfunctionPanelControlsSubSectionGroup.AddControlGroup(tileScreenfunctionPanelControlsPageGroup);

					// Uses the same 12-slot layouts as the bay builder, with identical control
					// names and positions for each type. A change to one layout needs the matching
					// change in BuildGroups_FPControls to keep bay and strip views aligned.
					switch(functionPanelControlGroupType)
					{
						case FunctionPanelControlGroupType.Switches:
							tileScreenfunctionPanelControlsPageGroup.AddControl("ChanTile.StripFP.FPAdaptor.Title", null, null, null, AssignerControlLocation.MainTsi);
							tileScreenfunctionPanelControlsPageGroup.AddControl("ChanTile.StripFP.FPAdaptor.TopLeftSwitch", null, null, null, AssignerControlLocation.MainTsi);
							tileScreenfunctionPanelControlsPageGroup.AddControl("ChanTile.StripFP.FPAdaptor.TopLeftLabel", null, null, null, AssignerControlLocation.MainTsi);
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddControl("ChanTile.StripFP.FPAdaptor.EncoderPress", null, null, null, AssignerControlLocation.MainTsi);
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddControl("ChanTile.StripFP.FPAdaptor.BottomLeftSwitch", null, null, null, AssignerControlLocation.MainTsi);
							tileScreenfunctionPanelControlsPageGroup.AddControl("ChanTile.StripFP.FPAdaptor.BottomLeftLabel", null, null, null, AssignerControlLocation.MainTsi);
							tileScreenfunctionPanelControlsPageGroup.AddControl("ChanTile.StripFP.FPAdaptor.BottomRightSwitch", null, null, null, AssignerControlLocation.MainTsi);
							tileScreenfunctionPanelControlsPageGroup.AddControl("ChanTile.StripFP.FPAdaptor.BottomRightLabel", null, null, null, AssignerControlLocation.MainTsi);
							break;
						case FunctionPanelControlGroupType.Encoder:
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddControl("ChanTile.StripFP.FPAdaptor.Encoder", null, null, null, AssignerControlLocation.MainTsi);
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddControl("ChanTile.StripFP.FPAdaptor.FaderBackstop", null, null, null, AssignerControlLocation.MainTsi);
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							break;
						case FunctionPanelControlGroupType.Fader:
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddControl("ChanTile.StripFaderFP.FPAdaptor.Encoder", null, null, null, AssignerControlLocation.MainTsi);
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddControl("ChanTile.StripFaderFP.FPAdaptor.FaderBackstop", null, null, null, AssignerControlLocation.MainTsi);
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							break;
						case FunctionPanelControlGroupType.PathLabel:
							tileScreenfunctionPanelControlsPageGroup.AddControl("ChanTile.StripFaderFP.FPAdaptor.Title", null, null, null, AssignerControlLocation.MainTsi);
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							tileScreenfunctionPanelControlsPageGroup.AddDummyControl();
							break;
						// As in the bay builder, an unhandled enum value asserts, and its page
						// group is left with no controls.
						default: 
							PriroraAssert.Assert(false);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Adds seven MainTsi controls in a fixed order: the prefix itself, then the prefix with
		/// ".PathName", ".PathType", ".PathNumber", ".PathFormat", ".ShowMode" and
		/// ".DSPDeallocated" appended. A prefix of "Tile.Path" yields "Tile.Path", then
		/// "Tile.Path.PathName", and so on.
		/// </summary>
		void AddPathInfoControls(ControlGroup controlGroup, string controlPrefix)
		{
			controlGroup.AddControl(controlPrefix, null, null, null, AssignerControlLocation.MainTsi);
			controlGroup.AddControl(controlPrefix + ".PathName", null, null, null, AssignerControlLocation.MainTsi);
			controlGroup.AddControl(controlPrefix + ".PathType", null, null, null, AssignerControlLocation.MainTsi);
			controlGroup.AddControl(controlPrefix + ".PathNumber", null, null, null, AssignerControlLocation.MainTsi);
			controlGroup.AddControl(controlPrefix + ".PathFormat", null, null, null, AssignerControlLocation.MainTsi);
			controlGroup.AddControl(controlPrefix + ".ShowMode", null, null, null, AssignerControlLocation.MainTsi);
			controlGroup.AddControl(controlPrefix + ".DSPDeallocated", null, null, null, AssignerControlLocation.MainTsi);
		}
	}
}
