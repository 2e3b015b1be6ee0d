/*
 * Links the broadcast console's screen and panel control groups to their function groups.
 * FunctionList.UncheckDockingPane calls most of the other methods. It first configures the strip
 * select switch manager. It then walks the channel view locations with a counter starting at 1 and
 * runs the per-location assigners. After the loop it wires single locations: the effects rack
 * window, the connectivity centre screen, the small screen user keys and the overview main screen.
 * Nearly every step either pairs a ControlGroupId with a FunctionGroupId through the shared
 * GroupManager singleton or builds a group assigner driven by a NetworkFunctionId, using group
 * names that FrontPanelGroups' builders also produce.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PRIRORA.AccessControl.AssignerConfig;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerGroups;
using PRIRORA.FrontPanel.Shared.AssignerConfig;
using PRIRORA.FrontPanel.Shared.Helper;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.QuickControlLabels.AssignerConfig;
using PRIRORA.Frontpanel.Broadcast.Utils;
using PRIRORA.AssignerGroups.GenericFunction;
using PRIRORA.Effects.AssignerConfig.GroupBuilders;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.GroupAssigners;
using PRIRORA.GraphicsAssignerLib.SelectSwitchManager;
using PRIRORA.UIConfig;
using PRIRORA.NetworkTypes;

namespace BroadcastFrontPanel
{
    /// <summary>
    /// Attribute whose constructor takes a string and keeps nothing, so the text passed to it
    /// cannot be read back from the attribute instance.
    /// </summary>
    class AssemblyInfoAttribute : Attribute { public AssemblyInfoAttribute(String str) { }  }

    /// <summary>
    /// Static wiring routines whose only shared state is the singletons they call: GroupManager,
    /// GuiStripSelectSwitchManager, ChannelViewSpillManager and the Assigner.
    /// </summary>
    static class FunctionList
    {
        /// <summary>
        /// Order matters here: the select switch manager is given its base functions before the
        /// loop, and each DeployAddin call in the loop adds a bank to that same manager.
        /// </summary>
        internal static void UncheckDockingPane()
        {
            // Registers the strip control base functions as single-select, so selecting one strip
            // switch in a bank is expected to deselect the others.
            PRIRORA.GraphicsAssignerLib.SelectSwitchManager.GuiStripSelectSwitchManager.Instance.SetBaseFuncs("StripControls", 0, true,
                SelectSwitchManager.SelectSwitchMode.SingleSelect, AssignerFunctionLocation.Item3);

            // Built only for what its constructor does; the instance is not stored.
            new ZeroFunction();


            // Bank number handed to DeployAddin and ListDeployment: the first channel view
            // location gets 1, the second gets 2, and so on, because it is incremented at the end
            // of each pass.
            int regular = 1;
            foreach (var ctrlLocation in AssignerControlLocationHelper.GetChannelViewControlLocations())
            {
                FormatPciture(ctrlLocation);
                CopyActivity(ctrlLocation);
                SaveConfig(ctrlLocation);
                DeployAddin(regular, ctrlLocation);
                ListDeployment(regular, ctrlLocation);
                // Main monitoring groups are built in FrontPanelGroups for ChannelView1 and
                // ChannelView2, and this links whichever channel view locations the helper
                // returns.
                DeleteImage(ctrlLocation);
                ListEmulator(ctrlLocation);
                regular++;
            }

            // Runs once for the effects rack window, outside the per-screen loop.
            DeployFunction(AssignerControlLocation.EffectsSettingsWindow);
            // Monitor setup groups are built only for the connectivity centre screen, so that is
            // the single location linked here.
            ResolveTreeNode(AssignerControlLocation.ConnectivityCentreScreen);
            // Loops over the channel view locations on its own, so it runs outside the
            // per-location loop above.
            TestNode();
            UpdateReference();
            CopyOptions();
            // Constructed only for its constructor's effects, like ZeroFunction above.
            new PathLinkSelectSwitchEnabler();
            InsertEditor();
            DisposeSymbol();
            // The layer manager source and destination controls are linked only on the right
            // screen, the first of the two locations 026's LayerManagerGroups builds them for.
            ExitEmulator(AssignerControlLocation.Right);

            // Layer Manager Functions
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName("LayerManagerRestrictToSingleChannelViewCtrl", 
                AssignerRegularity.Base, 0, 0, AssignerControlLocation.BroadcastOverviewMainScreen,
                "RestrictToOneChannelView", AssignerRegularity.Base, 0, 0, AssignerFunctionLocation.Item3);

            // A second overview control bound to the same RestrictToOneChannelView function as the
            // layer manager control above, so either control drives one function.
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName("RestrictChannelViewControl",
                AssignerRegularity.Base, 0, 0, AssignerControlLocation.BroadcastOverviewMainScreen,
                "RestrictToOneChannelView", AssignerRegularity.Base, 0, 0, AssignerFunctionLocation.Item3);

            // Binds the anchor control on the overview main screen to the anchor function, with
            // every regularity index at its base value of 0.
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName("CallToScreenAnchorChannelViewCtrl",
                AssignerRegularity.Base, 0, 0, AssignerControlLocation.BroadcastOverviewMainScreen,
                "AnchorChannelViewFunction", AssignerRegularity.Base, 0, 0, AssignerFunctionLocation.Item3);
        }
        
        // TSA-33093
        private static void DeleteImage(AssignerControlLocation captionSet)
        {
            // Each location's monitoring control group is linked to one monitoring function group
            // that all locations share.
            var urlInitialized  = Singleton<GroupManager>.Instance;

            urlInitialized.Assign(MainMonitorGroups.GetMonitoringControlGroupId(captionSet),
                MainMonitorGroups.MonitoringFunctionGroupId);
        }

        private static void ResolveTreeNode(AssignerControlLocation captionSet)
        {
            // Same pattern as DeleteImage, but for the monitor setup groups of the given location.
            var urlInitialized  = Singleton<GroupManager>.Instance;

            urlInitialized.Assign(MonitorSetupGroups.GetMonitorSetupControlGroupId(captionSet),
                MonitorSetupGroups.MonitorSetupFunctionGroupId);
        }

        /// <summary>
        /// Pairs control and function groups regular by regular, so regular n's popout controls map
        /// to regular n's popout functions and never to another regular.
        /// </summary>
        private static void PublishQueue()
        {
            // assign only in boited monitors, not on main screen
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.MeterBoitedLedsSeven))
            {
                // NOTE: Do NOT expect a single bay section to use this function group
                Singleton<GroupManager>.Instance.Assign(
                    new ControlGroupId("DawPopoutControls",
                        AssignerRegularity.MeterBoitedLedsSeven,
                        regular, 0),
                    new FunctionGroupId("DawPopoutFunctions",
                        AssignerRegularity.MeterBoitedLedsSeven,
                        regular, 0));
            }
        }

        /// <summary>
        /// TSA-16334 implement picture of activity for individual section 
        /// </summary>
        /// <param name="captionSet"></param>
        private static void FormatPciture(AssignerControlLocation captionSet)
        {
            // The control group name is the base name with the location appended directly, with no
            // separator, and every location maps to the same root bus navigation function group.
            Singleton<GroupManager>.Instance.Assign(new ControlGroupId("BusNavigationControls" + captionSet.ToString(),
                AssignerRegularity.PerControlSection,0,0), BusNavigationGroups.RootFunctionGroupId);
        }

        /// <summary>
        /// TSA-16334 implement picture of activity for individual section 
        /// </summary>
        /// <param name="captionSet"></param>
        private static void CopyActivity(AssignerControlLocation captionSet)
        {
            // The path bay controls for this location are driven by the master selected path
            // function, which resolves the Overview functions at DSP regularity.
            new SelectedPathGroupAssigner("PathBayControls" + captionSet,
                AssignerRegularity.Dsp, 1, "PathBayFunctions",
                "Overview", MasterSelectedPath.FunctionId);
        }

        private static void DeployAddin(int captionSet, AssignerControlLocation urlInitialized)
        {
            // A bank of 16 surface strips for this location. It covers both the visibility and the
            // strip control groups, and its bank number is captionSet.
            var permanent  = new GuiBankGroupAssigner(
                new[] { "StripVisibilityControls" + urlInitialized.ToString(),
                    "StripControls" + urlInitialized.ToString()},
                AssignerRegularity.SurfaceStrip, 1,
                16,
                new[] { "StripVisibilityFunctions",
                    "StripFunctions" }, captionSet);
            
            // Builds one select switch function id per screen strip. Screen strips 1 to 16 are
            // converted to surface strip regulars through UISizes using this bank's number.
            var strips = new List<NetworkFunctionId>();
            for (int lp = 1; lp <= 16; lp++)
            {
                strips.Add(
                    new NetworkFunctionId("StripFunctions.SelectSwitch",
                        AssignerRegularity.InputChannelStrips,
                        UISizes.ScreenStripToSurfaceStrip(lp, captionSet), 0, AssignerFunctionLocation.Local));
            }
            // Hands the bank and its 16 select switches to the manager that was configured as
            // single-select in UncheckDockingPane.
            GuiStripSelectSwitchManager.Instance.AddBank(captionSet, strips, permanent);

            // Spill reporting is created for the same 16 strips and the same bank number as the
            // select switches.
            Singleton<ChannelViewSpillManager>.Instance.CreateReportingFunctionsForBank(permanent,
                "StripFunctions.SpillSwitch", 
                16, captionSet);

            // Kept alive only through what its constructor does with the bank; no reference is
            // held here.
            new PathLockSwitchManager(permanent, captionSet);

            // The global strip loop below covers every surface strip regular from the image of
            // screen strip 1 up to the image of screen strip 16, inclusive. If the first is
            // greater than the last, nothing is assigned.
            int firstStrip = UISizes.ScreenStripToSurfaceStrip(1, captionSet);
            int lastStrip  = UISizes.ScreenStripToSurfaceStrip(16, captionSet);

            for (int lp = firstStrip; lp <= lastStrip; lp++)
            {
                // Maps only to main functions group not to strip position specific ones
                Singleton<GroupManager>.Instance.Assign(new ControlGroupId("GlobalStripControls",
                    AssignerRegularity.InputChannelStrips, lp, 0),
                    new FunctionGroupId("GlobalStripFunctions",
                        AssignerRegularity.InputChannelStrips, lp, 0));
            }
        }

        /// <summary>
        /// TSA-16334  now generates the connector section - so this really is souring the real track
        /// </summary>
        /// <param name="captionSet"></param>
        private static void SaveConfig(AssignerControlLocation captionSet)
        {
            // Function id whose name embeds the location and ends in ".Fn". It drives both group
            // assigners below, so the effects container and the insert routing follow the same
            // slot.
            var grandmaster = new NetworkFunctionId("BayInsertedRackSlotHelper" + captionSet + ".Fn",
                AssignerRegularity.Hydra,
                1, 0, AssignerFunctionLocation.Local);

            // For a channel view location this builds the same EffectsContainer name pattern that
            // DeployFunction uses for the effects window, but driven by this location's own
            // function.
            new RegularityRegularGroupAssigner("EffectsContainer" + captionSet,
                AssignerRegularity.RackFx, 1,
                "FXFunctions", grandmaster);

            new RegularityRegularGroupAssigner("InsertRackSlotRouting" + captionSet,
                AssignerRegularity.Int, 1, "InsertRackSlotRouting.Functions", grandmaster);
        }

        /// <summary>
        /// Wires the effects rack for one location, always the effects rack window in the shown
        /// code, and drives it from the selected FX slot function.
        /// </summary>
        private static void DeployFunction(AssignerControlLocation captionSet)
        {
            // The selected FX slot function drives every rack group assigner in this method, so
            // changing the selected slot repoints all of them together.
            var recordingKnobFirstRegularGrandmasterId = new NetworkFunctionId("FXSlots.SelectedRegular",
                AssignerRegularity.Base, 0, 0, AssignerFunctionLocation.Local);
            
            // The meters, parameter rows and slot selection below are all RackFx-regularity
            // control groups for this location, each resolved against a different function group.
            var meters = new RegularityRegularGroupAssigner("FXMeters" + captionSet,
                AssignerRegularity.RackFx, 1,
                "FXMetersFunctions", recordingKnobFirstRegularGrandmasterId);

            // This is the numbered bank of parameter rows in an effect rack
            var effects = new RegularityRegularGroupAssigner("EffectsContainer" + captionSet,
                AssignerRegularity.RackFx, 1,
                "FXFunctions", recordingKnobFirstRegularGrandmasterId);

            // set up all the numbered parameter functions (per number) serving up group IDs for whatever's 
            // swapped in to them (either metering or actual parameters where a slot is in play)
            var effectParameter = PRIRORA.Effects.AssignerConfig.GroupBuilders.EffectsParamsGroups.GetTopLevelControlGroupId(captionSet);
            // Name, regularity and regular are all taken from EffectsParamsGroups, so this control
            // group matches exactly what that builder created for the location.
            var parameter = new RegularityRegularGroupAssigner(effectParameter.Name,
                effectParameter.Regularity, effectParameter.Regular,
                "EffectsParams", recordingKnobFirstRegularGrandmasterId);

            new RegularityRegularGroupAssigner("SelectedFXSlot" + captionSet,
                AssignerRegularity.RackFx, 1,
                "FXSlotFunction", recordingKnobFirstRegularGrandmasterId);

            // Binds the rack slot routing control at BayMainSection regular 1 directly to the
            // selected slot function, rather than through a group assigner.
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName("EffetcsRackSlotRouting.RackSlot",
                AssignerRegularity.BayMainSection, 1, 0, captionSet,
                (NetworkFunctionId)recordingKnobFirstRegularGrandmasterId, AssignerFunctionLocation.Local);

            // Wraps the same selected slot id again with a Local location before handing it to the
            // routing assigner.
            var multiple = new RegularityRegularGroupAssigner("EffectsRackSlotRouting" + captionSet,
                AssignerRegularity.Int, 1,
                "EffectsRackSlotRouting.Functions", new NetworkFunctionId(recordingKnobFirstRegularGrandmasterId, AssignerFunctionLocation.Local));

            // Another method used to empower base selection discovery
            // - This is where the base function slot comes to life on the GUI
            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("RackControls" + captionSet,
                    AssignerRegularity.RackFx, 1),
                new FunctionGroupId("RackFunctions",
                    AssignerRegularity.Fx, 1, 0));

            // The FX slots functions use the effects groups' Group regularity, while the controls use
            // the rack's RackFx regularity.
            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("FXSlots" + captionSet,
                    AssignerRegularity.RackFx, 1),
                new FunctionGroupId("FXSlotsFunctions",
                    AssignerRegularity.Group, 1));

            // The overall DSP functions resolve to the one whole-rack group (Ignition, regular 0)
            // rather than to a plug.
            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("FXOverallDsp" + captionSet,
                    AssignerRegularity.RackFx, 1),
                new FunctionGroupId("FXOverallDspFunctions",
                    AssignerRegularity.Ignition,0));
        }

        /// <summary>
        /// Each static popup pair keeps its own regularity, regular and index on the control side,
        /// while the function side takes captionSet as its last argument. This means each
        /// location's bank number selects its own function group.
        /// </summary>
        private static void ListDeployment(int captionSet, AssignerControlLocation urlInitialized)
        {
            // Those that have static group assignment
            foreach (var groupPair in BankSelectorPopupGroups.GroupIdsForStaticAssignment)
            {
                Singleton<GroupManager>.Instance.Assign(
                    new ControlGroupId(groupPair.Item1.Name + urlInitialized,
                        groupPair.Item1.Regularity, groupPair.Item1.Regular, groupPair.Item1.Index),
                    new FunctionGroupId(groupPair.Item2.Name, groupPair.Item2.Regularity, groupPair.Item2.Regular, captionSet));
            }
        }
        /// <summary>
        /// Every channel view location's section-into-bay control group is linked to one shared
        /// function group, at Spec regularity with regular 0.
        /// </summary>
        private static void TestNode()
        {
            foreach (var captionSet in AssignerControlLocationHelper.GetChannelViewControlLocations())
            {
                Singleton<GroupManager>.Instance.Assign(
                    new ControlGroupId(
                        SelectChannelViewGroup.SelectChannelViewSectionIntoBayCtrlGrpNamePrefix + captionSet,
                        AssignerRegularity.Spec, 0, 0),
                    SelectChannelViewGroup.SelectChannelViewSectionIntoBayFnGrpId);
            }
        }
        
        /// <summary>
        /// Builds the user key selection links for the small screen, where 026's UserKeyGroups builds them.
        /// </summary>
        private static void UpdateReference()
        {
            // Suffix for the eight control group names below. Unlike the other names in this file,
            // it puts an underscore between the base name and the location.
            var count = "_" + AssignerControlLocation.SmallScreen;

            // Each of the eight user key control groups below links to its matching function group.
            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("ControlTileUserKeySelectionControls" + count,
                    AssignerRegularity.AFL, 0, 0),
                new FunctionGroupId("ControlTileUserKeySelectionFunctions",
                    AssignerRegularity.AFL, 0, 0));

            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("MasterTileUserKeySelectionControls" + count,
                    AssignerRegularity.AFL, 0, 0),
                new FunctionGroupId("MasterTileUserKeySelectionFunctions",
                    AssignerRegularity.AFL, 0, 0));

            // The control and function names share the same base name, so a new user key must be
            // added on both sides with matching text.
            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("SmallScreenUserKeySelectionControls" + count,
                    AssignerRegularity.AFL, 0, 0),
                new FunctionGroupId("SmallScreenUserKeySelectionFunctions",
                    AssignerRegularity.AFL, 0, 0));

            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("UserAUserKeySelectionControls" + count,
                    AssignerRegularity.AFL, 0, 0),
                new FunctionGroupId("UserAUserKeySelectionFunctions",
                    AssignerRegularity.AFL, 0, 0));

            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("UserBUserKeySelectionControls" + count,
                    AssignerRegularity.AFL, 0, 0),
                new FunctionGroupId("UserBUserKeySelectionFunctions",
                    AssignerRegularity.AFL, 0, 0));

            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("UserCUserKeySelectionControls" + count,
                    AssignerRegularity.AFL, 0, 0),
                new FunctionGroupId("UserCUserKeySelectionFunctions",
                    AssignerRegularity.AFL, 0, 0));

            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("MasterTileMuteUserKeySelectionControls" + count,
                    AssignerRegularity.AFL, 0, 0),
                new FunctionGroupId("MasterTileMuteUserKeySelectionFunctions",
                    AssignerRegularity.AFL, 0, 0));

            Singleton<GroupManager>.Instance.Assign(
                new ControlGroupId("ChannelViewPopoutUserKeySelectionControls" + count,
                    AssignerRegularity.AFL, 0, 0),
                new FunctionGroupId("ChannelViewPopoutUserKeySelectionFunctions",
                    AssignerRegularity.AFL, 0, 0));
        }

        /// <summary>
        /// A single fixed pair, both ids taken from SnmpTransferCredentialsGroup.
        /// </summary>
        private static void CopyOptions()
        {
            // Group assigned
            Singleton<GroupManager>.Instance.Assign(SnmpTransferCredentialsGroup.SnmpTransferCredentialsControlGroupId,
                                                    SnmpTransferCredentialsGroup.SnmpTransferCredentialsFunctionGroupId);
        }

        /// <summary>
        /// Links the connectivity root groups, which FrontPanelGroups builds for the connectivity
        /// centre screen.
        /// </summary>
        private static void InsertEditor()
        {
            Singleton<GroupManager>.Instance.Assign(
                ConnectivityGroups.RootControlGroupId,
                ConnectivityGroups.RootFunctionGroupId
            );
        }

        /// <summary>
        /// For each default quick label location this builds an encoder label assigner. The blank
        /// label function group is passed in addition to the label functions.
        /// </summary>
        private static void DisposeSymbol()
        {
            foreach (var captionSet in QuickControlLabelGroups.DefaultControlLocation)
            {
                // This control group name puts the location first, separated by a dot, which is
                // the reverse of the location-suffix names elsewhere in this file.
                new BroadcastStripEncoderLabelGroupAssigner(
                    new ControlGroupId(captionSet + "." + "QuickControlLabelControls",
                        AssignerRegularity.All, 0, 0),
                    "QuickControlLabelFunctions",
                    new FunctionGroupId("BlankQuickControlLabelFunctions",
                        AssignerRegularity.All, 0, 0),
                    captionSet);
            }
        }

        private static void ExitEmulator(AssignerControlLocation captionSet)
        {
            // Source and destination controls share the LayerManagerPathsFunctions group and
            // differ only in the sub-name they resolve, either Source.Regulars or Dest.Regulars.
            new LayerGroupAssigner("LayerManagerSourcePathsControls" + captionSet,
                AssignerRegularity.Fader,
                "LayerManagerPathsFunctions", "Source.Regulars", 0,
                1, 16);

            new LayerGroupAssigner("LayerManagerDestPathsControls" + captionSet,
                AssignerRegularity.Fader,
                "LayerManagerPathsFunctions", "Dest.Regulars", 0,
                1, 16);
        }

        private static void ListEmulator(AssignerControlLocation captionSet)
        {
            // Each location's fast setup controls are driven by the shared path list linking
            // source path function, wrapped with a Local location.
            new RegularityRegularGroupAssigner("PathLinkFastSetupControls" + captionSet,
                AssignerRegularity.BayMainSection, 1,
                "PathLinkFastSetupFunctions",
                new NetworkFunctionId(GroupSharedFunctions.PathListLinkingSourcePathFunctionId,
                    AssignerFunctionLocation.Local));
        }
    }
}
