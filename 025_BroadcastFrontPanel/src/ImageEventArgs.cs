/*
 * Pairs control groups with function groups for the front panel. ListDomain first sets up the
 * strip select-switch manager. Then, for each channel-view control location, with a bank index
 * counting up from 1, it wires bus navigation, path bay, insert rack slots, a 16-strip bank, bank
 * selector popups, monitoring and path-link setup. After that it wires the mixer rack,
 * small-screen monitor setup, channel-view selection, user keys, SNMP, connectivity, quick control
 * labels and the layer manager. Pairs are made through the GroupManager singleton's Assign,
 * through Assigner.TheAssigner.AssignByName, or by constructing assigner objects that are not
 * kept. Many group ids are read from builder classes that CommandService.ListDomain runs.
 */
namespace BroadcastFrontPanel
{
    using System.Collections.Generic;

    using PRIRORA.NetworkTypes;

    using PRIRORA.AssignerGroups;
    using PRIRORA.AssignerLib;
    using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
    using PRIRORA.FrontPanel.Shared.Helper;
    using PRIRORA.GraphicsAssignerLib;
    using PRIRORA.GraphicsAssignerLib.GroupAssigners;
    using PRIRORA.GraphicsAssignerLib.SelectSwitchManager;
    using PRIRORA.Frontpanel.Broadcast.Utils;
    using PRIRORA.QuickControlLabels.AssignerConfig;
    using PRIRORA.UIConfig;
    using PRIRORA.Utils;
    using PRIRORA.UtilsLib;

    using PRIRORA.Effects.AssignerConfig.GroupBuilders;

    /// <summary>
    /// Only ListDomain is non-private. The other methods are private static helpers that each wire
    /// one area, either for a given control location or once.
    /// </summary>
    internal static class ImageEventArgs
    {
        #region remaining methods
        /// <summary>
        /// The list domain.
        /// </summary>
        internal static void ListDomain()
        {
            // This configures the "StripControls" base functions in MuteSolo mode before the loop
            // below registers any bank through CreateStripBank's AddBank call.
            GuiStripSelectSwitchManager.Instance.SetBaseFuncs("StripControls", 0, true, SelectSwitchManager.SelectSwitchMode.MuteSolo, AssignerFunctionLocation.FrontPanelLocalFunctions);

            // The instance is discarded at once, so only its constructor's effects matter.
            new ZeroFunction();

            // Bank numbers are 1-based and follow the order of GetChannelViewControlLocations. The
            // first location gets bank 1 and the second gets bank 2. The same number reaches both
            // CreateStripBank and AssignBankSelectorPopups, so a location's strips and its popups
            // share one bank.
            int bankIndex = 1;
            // Every helper in this loop builds its control group names by appending the location's
            // enum name. This gives each channel-view location its own set of control groups.
            foreach (AssignerControlLocation currentPath in AssignerControlLocationHelper.GetChannelViewControlLocations())
            {
                AssignBusNavigationControls(currentPath);
                CreatePathBayAssigner(currentPath);
                CreateInsertRackSlotAssigners(currentPath);
                CreateStripBank(bankIndex, currentPath);
                AssignBankSelectorPopups(bankIndex, currentPath);
                AssignMonitoringControls(currentPath);
                CreatePathLinkFastSetupAssigner(currentPath);
                // The increment runs after all steps for the current location, so every call in
                // one pass sees the same bank number.
                ++bankIndex;
            }

            // The rack assigners are made once, for the mixer rack only, not per channel-view
            // location.
            CreateRackAssigners(AssignerControlLocation.MixerRack);
            // This matches the small-screen location that CommandService.ListDomain passes to
            // MonitorSetupGroups.
            AssignMonitorSetupControls(AssignerControlLocation.SmallScreen);
            AssignSelectChannelViewControls();
            AssignUserKeySelections();
            AssignSnmpObjects();
            // Like ZeroFunction above, this object is created only for its constructor's effects.
            new PathLinkSelectSwitchEnabler();
            AssignConnectivity();
            CreateQuickControlLabelAssigners();
            CreateLayerManagerAssigners(AssignerControlLocation.SmallScreen);
            // Two control names map to the same "RestrictToOneChannelView" function here. Both use
            // Any regularity and regular 0 at any control location, and the function is resolved
            // among the front panel's local functions.
            Assigner.TheAssigner.AssignByName("LayerManagerRestrictToSingleChannelViewCtrl", AssignerRegularity.Any, 0, 0, AssignerControlLocation.Any, "RestrictToOneChannelView", AssignerRegularity.Any, 0, 0, AssignerFunctionLocation.FrontPanelLocalFunctions);
            Assigner.TheAssigner.AssignByName("RestrictChannelViewControl", AssignerRegularity.Any, 0, 0, AssignerControlLocation.Any, "RestrictToOneChannelView", AssignerRegularity.Any, 0, 0, AssignerFunctionLocation.FrontPanelLocalFunctions);
            // This wires the anchor control to its function the same way as the two lines above.
            Assigner.TheAssigner.AssignByName("CallToScreenAnchorChannelViewCtrl", AssignerRegularity.Any, 0, 0, AssignerControlLocation.Any, "AnchorChannelViewFunction", AssignerRegularity.Any, 0, 0, AssignerFunctionLocation.FrontPanelLocalFunctions);
        }
        #endregion

        #region split methods
        /// <summary>
        /// Every channel-view location gets its own monitoring control group from
        /// MainMonitorGroups. All of them point at the one shared monitoring function group.
        /// </summary>
        private static void AssignMonitoringControls(AssignerControlLocation location)
        {
            Singleton<GroupManager>.Instance.Assign(MainMonitorGroups.GetMonitoringControlGroupId(location), MainMonitorGroups.MonitoringFunctionGroupId);
        }

        /// <summary>
        /// The function group id is fixed. Only the control group id depends on the location, and
        /// ListDomain calls this only for the small screen.
        /// </summary>
        private static void AssignMonitorSetupControls(AssignerControlLocation location)
        {
            Singleton<GroupManager>.Instance.Assign(MonitorSetupGroups.GetMonitorSetupControlGroupId(location), MonitorSetupGroups.MonitorSetupFunctionGroupId);
        }
        
        /// <summary>
        /// Assign the DAW popout controls.
        /// </summary>
        private static void AssignDawPopoutControls()
        {
            // AllRegulars yields the channel numbers for the DAW popout regularity. Each channel
            // pairs the control and function groups that carry that same channel.
            foreach (int channel in AssignerRegularityHelper.AllRegulars(AssignerRegularity.DawPopoutScreen))
            {
                Singleton<GroupManager>.Instance.Assign(
                    new ControlGroupId("DawPopoutControls", AssignerRegularity.DawPopoutScreen, channel),
                    new FunctionGroupId("DawPopoutFunctions", AssignerRegularity.DawPopoutScreen, channel));
            }
        }

        /// <summary>
        /// Assign the bus navigation controls.
        /// </summary>
        /// <param name="location">
        /// The current path.
        /// </param>
        private static void AssignBusNavigationControls(AssignerControlLocation location)
        {
            // The enum name is appended, so each location gets a distinct name. For example,
            // SmallScreen would give "BusNavigationControlsSmallScreen". Every location points at
            // the one root bus navigation function group.
            var busNavigationBarControls = new ControlGroupId("BusNavigationControls" + location, AssignerRegularity.Any, 0);

            Singleton<GroupManager>.Instance.Assign(busNavigationBarControls, BusNavigationGroups.RootFunctionGroupId);
        }

        /// <summary>
        /// Create the path bay assigner.
        /// </summary>
        /// <param name="location">
        /// The current path.
        /// </param>
        private static void CreatePathBayAssigner(AssignerControlLocation location)
        {
            // The control group is per location, at regular 1. It is handed the path bay function
            // group name, the string "Overview" and the master selected-path function id.
            new SelectedPathGroupAssigner(
                "PathBayControls" + location,
                AssignerRegularity.Regular,
                1,
                "PathBayFunctions",
                "Overview",
                MasterSelectedPath.FunctionId);
        }

        /// <summary>
        /// Create the strip bank.
        /// </summary>
        /// <param name="bankIndex">
        /// The bank index.
        /// </param>
        /// <param name="currentPath">
        /// The current path.
        /// </param>
        private static void CreateStripBank(int bankIndex, AssignerControlLocation currentPath)
        {
            // The visibility and strip control groups are paired in order with the two function
            // group names and cover screen strips 1 to 16 for this bank.
            var stripBank = new GuiBankGroupAssigner(
                new[] { "StripVisibilityControls" + currentPath, "StripControls" + currentPath },
                AssignerRegularity.Strip,
                1,
                16,
                new[] { "StripVisibilityFunctions", "StripFunctions" },
                bankIndex);

            // There is one select-switch function id per screen strip. The screen strip is mapped
            // to a surface strip with the bank index, so banks register ids for their own surface
            // strips.
            var selectSwitchFunctions = new List<PRIRORA.NetworkTypes.NetworkFunctionId>();
            for (int screenStrip = 1; screenStrip <= 16; screenStrip++)
            {
                selectSwitchFunctions.Add(new PRIRORA.NetworkTypes.NetworkFunctionId("StripFunctions.SelectSwitch", AssignerRegularity.Strip, UISizes.ScreenStripToSurfaceStrip(screenStrip, bankIndex)));
            }

            // This registers the bank with the manager configured at the start of ListDomain,
            // together with its 16 select-switch ids and its strip bank assigner.
            GuiStripSelectSwitchManager.Instance.AddBank(bankIndex, selectSwitchFunctions, stripBank);

            // This sets up spill reporting for the same 16 strips of this bank.
            Singleton<ChannelViewSpillManager>.Instance.CreateReportingFunctionsForBank(stripBank, "StripFunctions.SpillSwitch", 16, bankIndex);

            // This object is not stored; it is given the strip bank and its index when
            // constructed.
            new PathLockSwitchManager(stripBank, bankIndex);

            int lastSurfaceStrip;
            int surfaceStrip = UISizes.ScreenStripToSurfaceStrip(1, bankIndex);
            // The loop covers every surface strip from the one mapped from screen strip 1 to the
            // one mapped from screen strip 16, inclusive. If the second mapping were lower than
            // the first, the body would not run.
            for (lastSurfaceStrip = UISizes.ScreenStripToSurfaceStrip(16, bankIndex); surfaceStrip <= lastSurfaceStrip; surfaceStrip++)
            {
                // Global strip controls and functions are paired on the same surface strip number.
                Singleton<GroupManager>.Instance.Assign(
                    new ControlGroupId("GlobalStripControls", AssignerRegularity.Strip, surfaceStrip),
                    new FunctionGroupId("GlobalStripFunctions", AssignerRegularity.Strip, surfaceStrip));
            }
        }

        /// <summary>
        /// Create the insert rack slot assigners.
        /// </summary>
        /// <param name="location">
        /// The current path.
        /// </param>
        private static void CreateInsertRackSlotAssigners(AssignerControlLocation location)
        {
            // One function id is built per location. The effects container and insert routing
            // assigners below both take it, so they follow the same rack slot helper.
            var rackSlotFunctionId = new PRIRORA.NetworkTypes.NetworkFunctionId("BayInsertedRackSlotHelper" + location + ".Fn", AssignerRegularity.Regular, 1);

            // Setting filterOnFunctionLocation to true is passed to every
            // RegularityRegularGroupAssigner in this class.
            new RegularityRegularGroupAssigner(
                "EffectsContainer" + location.ToString(),
                AssignerRegularity.Regular,
                1,
                "FXFunctions",
                rackSlotFunctionId,
                filterOnFunctionLocation: true);

            new RegularityRegularGroupAssigner(
                "InsertRackSlotRouting" + location.ToString(),
                AssignerRegularity.Regular,
                1,
                "InsertRackSlotRouting.Functions",
                rackSlotFunctionId,
                filterOnFunctionLocation: true);
        }

        /// <summary>
        /// Create the rack assigners.
        /// </summary>
        /// <param name="location">
        /// The current path.
        /// </param>
        private static void CreateRackAssigners(AssignerControlLocation location)
        {
            // This single id, with Any regularity and regular 0, is shared by every assigner in
            // this method.
            var rackSlotFunctionId = new PRIRORA.NetworkTypes.NetworkFunctionId("FXSlots.SelectedRegular", AssignerRegularity.Any, 0);

            new RegularityRegularGroupAssigner(
                "FXMeters" + location.ToString(),
                AssignerRegularity.Regular,
                1,
                "FXMetersFunctions",
                rackSlotFunctionId,
                filterOnFunctionLocation: true);

            new RegularityRegularGroupAssigner(
                "EffectsContainer" + location.ToString(),
                AssignerRegularity.Regular,
                1,
                "FXFunctions",
                rackSlotFunctionId,
                filterOnFunctionLocation: true);

            // The effects parameter control group id comes from EffectsParamsGroups instead of a
            // location-suffixed string. Its name, regularity and regular are passed through
            // unchanged.
            var effectsParamsGroupId = EffectsParamsGroups.GetTopLevelControlGroupId(location);
            new RegularityRegularGroupAssigner(
                effectsParamsGroupId.Name,
                effectsParamsGroupId.Regularity,
                effectsParamsGroupId.Regular,
                "EffectsParams",
                rackSlotFunctionId,
                filterOnFunctionLocation: true);

            new RegularityRegularGroupAssigner(
                "SelectedFXSlot" + location.ToString(),
                AssignerRegularity.Regular,
                1,
                "FXSlotFunction",
                rackSlotFunctionId,
                filterOnFunctionLocation: true);

            // This binds the rack slot control, at regular 1 and index 0 in this location, to the
            // shared function id resolved in the mixer's function location.
            Assigner.TheAssigner.AssignByName("EffetcsRackSlotRouting.RackSlot", AssignerRegularity.Regular, 1, 0, location, rackSlotFunctionId, AssignerFunctionLocation.Mixer);
            // Unlike the assigners above, this one gets a function id built from
            // rackSlotFunctionId with AssignerFunctionLocation.Mixer. That matches the
            // AssignByName call just before it.
            new RegularityRegularGroupAssigner(
                "EffectsRackSlotRouting" + location.ToString(),
                AssignerRegularity.Regular,
                1,
                "EffectsRackSlotRouting.Functions",
                new PRIRORA.NetworkTypes.NetworkFunctionId(rackSlotFunctionId, AssignerFunctionLocation.Mixer),
                filterOnFunctionLocation: true);
            
            // The control groups use Regular regularity 1. Rack and FX slot functions sit on
            // MixerRack regular 1.
            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("RackControls" + location, AssignerRegularity.Regular, 1),
                new FunctionGroupId("RackFunctions", AssignerRegularity.MixerRack, 1));
            
            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("FXSlots" + location, AssignerRegularity.Regular, 1),
                new FunctionGroupId("FXSlotsFunctions", AssignerRegularity.MixerRack, 1));

            // The overall DSP functions use ChannelView regularity 0 instead of the mixer rack.
            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("FXOverallDsp" + location, AssignerRegularity.Regular, 1),
                new FunctionGroupId("FXOverallDspFunctions", AssignerRegularity.ChannelView, 0));
        }

        /// <summary>
        /// Assign the bank selector popups.
        /// </summary>
        /// <param name="bankIndex">
        /// The bank index.
        /// </param>
        /// <param name="currentPath">
        /// The current path.
        /// </param>
        private static void AssignBankSelectorPopups(int bankIndex, AssignerControlLocation currentPath)
        {
            // The control id keeps every field of the pair's first item and appends the location
            // to its name. The function id keeps the second item's name, regularity and regular,
            // but its index is replaced by the bank number. For bank 2, every popup function group
            // uses index 2.
            foreach (var idPair in BankSelectorPopupGroups.GroupIdsForStaticAssignment)
            {
                Singleton<GroupManager>.Instance.Assign(
                    new ControlGroupId(idPair.Item1.Name + currentPath, idPair.Item1.Regularity, idPair.Item1.Regular, idPair.Item1.Index),
                    new FunctionGroupId(idPair.Item2.Name, idPair.Item2.Regularity, idPair.Item2.Regular, bankIndex));
            }
        }

        /// <summary>
        /// Assign the select channel view controls.
        /// </summary>
        private static void AssignSelectChannelViewControls()
        {
            // This loops over the channel-view locations a second time, after the main loop. Every
            // location's control group maps to the one shared function group.
            foreach (var currentPath in AssignerControlLocationHelper.GetChannelViewControlLocations())
            {
                Singleton<GroupManager>.Instance.Assign(
                    new ControlGroupId(
                        SelectChannelViewGroup.SelectChannelViewSectionIntoBayCtrlGrpNamePrefix + currentPath,
                        AssignerRegularity.Any,
                        0),
                    SelectChannelViewGroup.SelectChannelViewSectionIntoBayFnGrpId);
            }
        }

        /// <summary>
        /// Assign the user key selections.
        /// </summary>
        private static void AssignUserKeySelections()
        {
            // user keys
            var bayLocationSuffix = "_" + AssignerControlLocation.SmallScreen;
            // The suffix is "_SmallScreen", so the control names look like
            // "ControlTileUserKeySelectionControls_SmallScreen". The function group names carry no
            // suffix.
            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("ControlTileUserKeySelectionControls" + bayLocationSuffix, AssignerRegularity.Any, 0),
                new FunctionGroupId("ControlTileUserKeySelectionFunctions", AssignerRegularity.Any, 0));

            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("MasterTileUserKeySelectionControls" + bayLocationSuffix, AssignerRegularity.Any, 0),
                new FunctionGroupId("MasterTileUserKeySelectionFunctions", AssignerRegularity.Any, 0));

            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("SmallScreenUserKeySelectionControls" + bayLocationSuffix, AssignerRegularity.Any, 0),
                new FunctionGroupId("SmallScreenUserKeySelectionFunctions", AssignerRegularity.Any, 0));

            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("UserAUserKeySelectionControls" + bayLocationSuffix, AssignerRegularity.Any, 0),
                new FunctionGroupId("UserAUserKeySelectionFunctions", AssignerRegularity.Any, 0));

            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("UserBUserKeySelectionControls" + bayLocationSuffix, AssignerRegularity.Any, 0),
                new FunctionGroupId("UserBUserKeySelectionFunctions", AssignerRegularity.Any, 0));

            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("UserCUserKeySelectionControls" + bayLocationSuffix, AssignerRegularity.Any, 0),
                new FunctionGroupId("UserCUserKeySelectionFunctions", AssignerRegularity.Any, 0));

            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("MasterTileMuteUserKeySelectionControls" + bayLocationSuffix, AssignerRegularity.Any, 0),
                new FunctionGroupId("MasterTileMuteUserKeySelectionFunctions", AssignerRegularity.Any, 0));

            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("ChannelViewPopoutUserKeySelectionControls" + bayLocationSuffix, AssignerRegularity.Any, 0),
                new FunctionGroupId("ChannelViewPopoutUserKeySelectionFunctions", AssignerRegularity.Any, 0));
        }

        /// <summary>
        /// Assign the SNMP objects.
        /// </summary>
        private static void AssignSnmpObjects()
        {
            // A single fixed pair is made; both ids come from SnmpObjectGroups.
            Singleton<GroupManager>.Instance.Assign(SnmpObjectGroups.SnmpObjectsControlGroupId, SnmpObjectGroups.SnmpObjectsFunctionGroupId);
        }

        /// <summary>
        /// Assign the connectivity groups.
        /// </summary>
        private static void AssignConnectivity()
        {
            // The root pair comes from the ConnectivityGroups builder, which
            // CommandService.ListDomain creates with the small-screen location.
            Singleton<GroupManager>.Instance.Assign(ConnectivityGroups.RootControlGroupId, ConnectivityGroups.RootFunctionGroupId);
        }

        /// <summary>
        /// Create the quick control label assigners.
        /// </summary>
        private static void CreateQuickControlLabelAssigners()
        {
            // For each default location, the control group name is the location, a dot, then
            // "QuickControlLabelControls". The blank label function group and the location are
            // also passed to the assigner, which is not stored.
            foreach (var screenStripLocation in QuickControlLabelGroups.DefaultControlLocation)
            {
                new PRIRORA.GraphicsAssignerLib.GroupAssigners.BroadcastStripEncoderLabelGroupAssigner(
                    new ControlGroupId(screenStripLocation + "." + "QuickControlLabelControls", AssignerRegularity.Any, 0),
                    "QuickControlLabelFunctions",
                    new FunctionGroupId("BlankQuickControlLabelFunctions", AssignerRegularity.Any, 0),
                    screenStripLocation);
            }
        }
        #endregion

        #region CreateLayerManagerAssigners methods
        /// <summary>
        /// Create the layer manager assigners.
        /// </summary>
        /// <param name="location">
        /// The current path.
        /// </param>
        private static void CreateLayerManagerAssigners(AssignerControlLocation location)
        {
            // Source and destination assigners share the function group name and strip regulars 1
            // to 16. They differ only in the control group name and the "Source.Regulars" or
            // "Dest.Regulars" argument.
            new LayerGroupAssigner(
                "LayerManagerSourcePathsControls" + location.ToString(), 
                AssignerRegularity.Strip, 
                "LayerManagerPathsFunctions", 
                "Source.Regulars", 
                regularMinimum: 1, 
                regularMaximum: 16);
            new LayerGroupAssigner(
                "LayerManagerDestPathsControls" + location.ToString(), 
                AssignerRegularity.Strip, 
                "LayerManagerPathsFunctions", 
                "Dest.Regulars", 
                regularMinimum: 1, 
                regularMaximum: 16);
        }
        #endregion

        /// <summary>
        /// Create the path link fast setup assigner.
        /// </summary>
        /// <param name="location">
        /// The current path.
        /// </param>
        private static void CreatePathLinkFastSetupAssigner(AssignerControlLocation location)
        {
            // This runs once per channel-view location. It uses the path-list linking source
            // function id from GroupSharedFunctions, resolved in the mixer's function location.
            new RegularityRegularGroupAssigner(
                "PathLinkFastSetupControls" + location.ToString(),
                AssignerRegularity.Regular,
                1,
                "PathLinkFastSetupFunctions",
                new PRIRORA.NetworkTypes.NetworkFunctionId(GroupSharedFunctions.PathListLinkingSourcePathFunctionId, AssignerFunctionLocation.Mixer),
                filterOnFunctionLocation: true);
        }
    }
}
