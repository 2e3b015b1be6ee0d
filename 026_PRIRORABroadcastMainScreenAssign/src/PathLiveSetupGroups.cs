/*
 * Builds the assigner's path-live setup tree as two parallel hierarchies: surface controls, named
 * by token constants, and functions, named by plain strings. Each hierarchy has three levels. The
 * global level is a single flat group. The studio and control-monitor levels each hold one child
 * group per value returned by AssignerRegularityHelper.AllRegulars. Every leaf group is filled in
 * the same order: fixed entries, then entries repeated per output, then per source path, then per
 * destination path, then one routing-tags entry. The private constants at the end set every repeat
 * count, so both hierarchies change size together when one changes.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;

public class PathLiveSetupGroups : GroupBuilder
{
    /// <summary>
    /// Id of the outermost control group that BuildControlGroups creates. AllUncontextual matches
    /// the global level directly beneath it.
    /// </summary>
    public static readonly ControlGroupId PathLiveSetupControlGroupId =
        new("PathLiveSetupControls", AssignerRegularity.AllUncontextual);

    /// <summary>
    /// Function-side counterpart of the control group id above, used as the root in
    /// BuildFunctionGroups.
    /// </summary>
    public static readonly FunctionGroupId PathLiveSetupFunctionGroupId =
        new("PathLiveSetupFunctions", AssignerRegularity.AllUncontextual);

    /// <summary>
    /// The calls nest rather than sit side by side. The control-monitor group is added to the
    /// studio group, the studio group to the global group, and whatever the global group's
    /// AddControlGroup returns is added to the top group. Reordering the parentheses would change
    /// the shape of the tree.
    /// </summary>
    protected override void BuildControlGroups()
    {
        new ControlGroup(PathLiveSetupControlGroupId,
                AssignerControlLocation.SurfaceParameterDisplayOnly)
            .AddControlGroup(BuildGlobalControlGroup().AddControlGroup(BuildStudioControlGroup().AddControlGroup(BuildControlMonitorControlGroup())));
    }

    /// <summary>
    /// Mirrors BuildControlGroups with the same chained nesting: control-monitor inside studio
    /// inside global inside the root function group.
    /// </summary>
    protected override void BuildFunctionGroups()
    {
        new FunctionGroup(PathLiveSetupFunctionGroupId)
            .AddFunctionGroup(BuildGlobalFunctionGroup().AddFunctionGroup(BuildStudioFunctionGroup().AddFunctionGroup(BuildControlMonitorFunctionGroup())));
    }

    /// <summary>
    /// Returns one flat group with no per-regularity children. It is the only level built without a
    /// loop over regularity values.
    /// </summary>
    private ControlGroup BuildGlobalControlGroup()
    {
        var controlGroup = new ControlGroup(
            new ControlGroupId(Groups.GlobalControlGroup, AssignerRegularity.AllUncontextual),
            AssignerControlLocation.SurfaceParameterDisplayOnly);

        // Seven fixed global controls, each added once with no instance offset.
        controlGroup
            .AddControl(Tokens.PathLiveSetup.Global.SourceInputRouteInhibit)
            .AddControl(Tokens.PathLiveSetup.Global.PathLive)
            .AddControl(Tokens.PathLiveSetup.Global.PathLiveTest)
            .AddControl(Tokens.PathLiveSetup.Global.TransmissionModeOff)
            .AddControl(Tokens.PathLiveSetup.Global.TransmissionModeRehearse)
            .AddControl(Tokens.PathLiveSetup.Global.TransmissionModeOnAir)
            .AddControl(Tokens.PathLiveSetup.Global.InihibitRoutingChanges);

        // One pass per output, offsets 1 to 3. Each pass adds the same four inhibit tokens with
        // offset i, giving 12 AddControl calls in all.
        for (int i = 1; i <= MaxOutputsPerDestination; ++i)
        {
            controlGroup
                .AddControl(Tokens.PathLiveSetup.Global.InhibitToneToPathInput, instanceOffset: i)
                .AddControl(Tokens.PathLiveSetup.Global.InhibitBusTone, instanceOffset: i)
                .AddControl(Tokens.PathLiveSetup.Global.InhibitBusIdent, instanceOffset: i)
                .AddControl(Tokens.PathLiveSetup.Global.InhibitBusTalkback, instanceOffset: i);
        }

        // One trigger-path control per source path, offsets 1 to 4.
        for (int i = 1; i <= SourcesPerDestination; ++i)
        {
            controlGroup.AddControl(Tokens.PathLiveSetup.Global.TriggerPath.AssignedPath.RegularityRegular,
                instanceOffset: i);
        }

        // One transmit-bus control per destination path, offsets 1 to 12.
        for (int i = 1; i <= DestinationsPerServer; ++i)
        {
            controlGroup.AddControl(Tokens.PathLiveSetup.Global.TransmitBus.AssignedPath.RegularityRegular,
                instanceOffset: i);
        }

        // Routing tags come last and only once. Counting 7 + 12 + 4 + 12 + 1 gives 36 AddControl
        // calls for the global group.
        controlGroup.AddControl(Tokens.PathLiveSetup.Global.PathLiveSourceRoutingTags);

        return controlGroup;
    }

    /// <summary>
    /// Function-side twin of BuildGlobalControlGroup. It makes 36 AddFunction calls in the same
    /// sequence of fixed, per-output, per-source, per-destination and routing-tags entries.
    /// </summary>
    private FunctionGroup BuildGlobalFunctionGroup()
    {
        // AddFunction returns something that accepts further AddFunction calls. The chain's result
        // is stored and extended by the loops below.
        var functionGroup = new FunctionGroup(
            new FunctionGroupId(Groups.GlobalFunctionGroup, AssignerRegularity.AllUncontextual))
            .AddFunction("PathLiveSourceInputRouteInhibit")
            .AddFunction("PathLive")
            .AddFunction("PathLiveTest")
            .AddFunction("TransmissionModeOff")
            .AddFunction("TransmissionModeRehearsal")
            .AddFunction("TransmissionModeOnAir")
            .AddFunction("PathLiveSourceInputRouteInhibit");

        // Four transmission-mode inhibit functions per output, added with the loop counter as
        // their instance offset.
        for (int i = 0; i < MaxOutputsPerDestination; ++i)
        {
            functionGroup.AddFunction("TransmissionModePathInputToneInhibit",
                    instanceOffset: i)
                .AddFunction("TransmissionModeBusToneInhibit",
                    instanceOffset: i)
                .AddFunction("TransmissionModeBusIdentInhibit",
                    instanceOffset: i)
                .AddFunction("TransmissionModeBusTalkbackInhibit",
                    instanceOffset: i);
        }

        // One source-path function per source, matching the trigger-path controls.
        for (int i = 1; i <= SourcesPerDestination; ++i)
        {
            functionGroup.AddFunction("PathLiveSourcePath", instanceOffset: i);
        }

        // One destination-path function per destination, matching the transmit-bus controls.
        for (int i = 1; i <= DestinationsPerServer; ++i)
        {
            functionGroup.AddFunction("PathLiveDestPath", instanceOffset: i);
        }

        functionGroup.AddFunction("PathLiveSourceRoutingTags");

        return functionGroup;
    }

    /// <summary>
    /// The parent carries only the group name and AllRegular. Each child built in the loop adds a
    /// specific regularity value to the same name, so every regularity gets its own full copy of
    /// the studio controls.
    /// </summary>
    private ControlGroup BuildStudioControlGroup()
    {
        var parent = new ControlGroup(
            new ControlGroupId(Groups.StudioControlGroup, AssignerRegularity.AllRegular),
            AssignerControlLocation.SurfaceParameterDisplayOnly);

        // The number of child groups equals the number of values AllRegulars yields for
        // AllRegular. An empty sequence would leave the parent with no children.
        foreach (int regularity in AssignerRegularityHelper.AllRegulars(AssignerRegularity.AllRegular))
        {
            var controlGroup = new ControlGroup(
                new ControlGroupId(Groups.StudioControlGroup, AssignerRegularity.AllRegular, regularity),
                AssignerControlLocation.SurfaceParameterDisplayOnly);

            // Ten fixed controls. The last three are the UseGlobal switches, which the global
            // level does not have.
            controlGroup
                .AddControl(Tokens.PathLiveSetup.Studio.SourceInputRouteInhibit)
                .AddControl(Tokens.PathLiveSetup.Studio.PathLive)
                .AddControl(Tokens.PathLiveSetup.Studio.PathLiveTest)
                .AddControl(Tokens.PathLiveSetup.Studio.TransmissionModeOff)
                .AddControl(Tokens.PathLiveSetup.Studio.TransmissionModeRehearse)
                .AddControl(Tokens.PathLiveSetup.Studio.TransmissionModeOnAir)
                .AddControl(Tokens.PathLiveSetup.Studio.InihibitRoutingChanges)
                .AddControl(Tokens.PathLiveSetup.Studio.UseGlobalSourceTags)
                .AddControl(Tokens.PathLiveSetup.Studio.UseGlobalSourcePaths)
                .AddControl(Tokens.PathLiveSetup.Studio.UseGlobalDestPaths);

            // Each output gets nine tokens plus a nested block of default sources. For one
            // regularity that is 3 × (9 + 24) = 99 AddControl calls.
            for (int i = 1; i <= MaxOutputsPerDestination; ++i)
            {
                controlGroup
                    .AddControl(Tokens.PathLiveSetup.Studio.InhibitSourceSelectorChanges, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.Studio.InhibitToneToPathInput, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.Studio.InhibitBusTone, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.Studio.InhibitBusIdent, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.Studio.InhibitBusTalkback, instanceOffset: i)
                    // for monitor section
                    .AddControl(Tokens.PathLiveSetup.Studio.MonitorDim, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.Studio.MonitorCut, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.Studio.MonitorTbInhibit, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.Studio.DefaultSourceIsActive, instanceOffset: i);

                // Default sources are keyed by built strings rather than tokens. For example, j =
                // 7 in output pass i = 2 adds "PathLiveSetup.Studio.DefaultSource.7" with instance
                // offset 2.
                for (int j = 1; j <= DefaultSourceCount; ++j)
                {
                    controlGroup.AddControl("PathLiveSetup.Studio.DefaultSource." + j, instanceOffset: i);
                }
            }

            // Per-source trigger-path controls, offsets 1 to 4, as at the global level.
            for (int i = 1; i <= SourcesPerDestination; ++i)
            {
                controlGroup.AddControl(Tokens.PathLiveSetup.Studio.TriggerPath.AssignedPath.RegularityRegular,
                    instanceOffset: i);
            }

            // Per-destination transmit-bus controls, offsets 1 to 12.
            for (int i = 1; i <= DestinationsPerServer; ++i)
            {
                controlGroup.AddControl(Tokens.PathLiveSetup.Studio.TransmitBus.AssignedPath.RegularityRegular,
                    instanceOffset: i);
            }

            // Closing entry. The studio child totals 10 + 99 + 4 + 12 + 1 = 126 AddControl calls.
            controlGroup.AddControl(Tokens.PathLiveSetup.Studio.PathLiveSourceRoutingTags);

            // Attached only after it is fully populated, once per regularity value.
            parent.AddControlGroup(controlGroup);
        }

        return parent;
    }

    /// <summary>
    /// Function-side twin of BuildStudioControlGroup. It builds one child per AllRegular value
    /// under a parent with no regularity of its own.
    /// </summary>
    private FunctionGroup BuildStudioFunctionGroup()
    {
        var parent = new FunctionGroup(new FunctionGroupId(Groups.StudioFunctionGroup,
            AssignerRegularity.AllRegular));

        foreach (int regularity in AssignerRegularityHelper.AllRegulars(AssignerRegularity.AllRegular))
        {
            var functionGroup = new FunctionGroup(new FunctionGroupId(Groups.StudioFunctionGroup,
                AssignerRegularity.AllRegular, regularity));

            // Ten fixed functions, ending with the three UseGlobal functions that pair with the
            // UseGlobal controls.
            functionGroup
                .AddFunction("PathLiveSourceInputRouteInhibit")
                .AddFunction("PathLive")
                .AddFunction("PathLiveTest")
                .AddFunction("TransmissionModeOff")
                .AddFunction("TransmissionModeRehearsal")
                .AddFunction("TransmissionModeOnAir")
                .AddFunction("PathLiveSourceInputRouteInhibit")
                .AddFunction("PathLiveUseGlobalSourceTags")
                .AddFunction("PathLiveUseGlobalSourcePaths")
                .AddFunction("PathLiveUseGlobalDestPaths");

            // Each output pass adds nine named functions plus the numbered default-source
            // functions below, mirroring the control loop.
            for (int i = 0; i < MaxOutputsPerDestination; ++i)
            {
                functionGroup
                    .AddFunction("PathLiveStudioMonitorSourceSelectInhibit",
                        instanceOffset: i)
                    .AddFunction("TransmissionModePathInputToneInhibit",
                        instanceOffset: i)
                    .AddFunction("TransmissionModeBusToneInhibit",
                        instanceOffset: i)
                    .AddFunction("TransmissionModeBusIdentInhibit",
                        instanceOffset: i)
                    .AddFunction("TransmissionModeBusTalkbackInhibit",
                        instanceOffset: i)
                    // for monitor section
                    .AddFunction("PathLiveStudioMonitorDim", instanceOffset: i)
                    .AddFunction("PathLiveStudioMonitorCut", instanceOffset: i)
                    .AddFunction("PathLiveStudioMonitorTbInhibit", instanceOffset: i)
                    .AddFunction("PathLiveStudioMonitorApplyDefaultSourceSelect",
                        instanceOffset: i);

                // Names are built from a prefix and the number 1 to 24. For example,
                // "PathLiveStudioMonitorDefaultSourceSelect.24" is the last one in each output
                // pass.
                for (int j = 1; j <= DefaultSourceCount; ++j)
                {
                    functionGroup.AddFunction("PathLiveStudioMonitorDefaultSourceSelect." + j, instanceOffset: i);
                }
            }

            // Source-path and destination-path functions repeat the global-level pattern inside
            // every regularity child.
            for (int i = 1; i <= SourcesPerDestination; ++i)
            {
                functionGroup.AddFunction("PathLiveSourcePath", instanceOffset: i);
            }

            for (int i = 1; i <= DestinationsPerServer; ++i)
            {
                functionGroup.AddFunction("PathLiveDestPath", instanceOffset: i);
            }

            // The studio function child totals 126 AddFunction calls, the same count as its
            // control counterpart.
            functionGroup.AddFunction("PathLiveSourceRoutingTags");

            parent.AddFunctionGroup(functionGroup);
        }

        return parent;
    }

    /// <summary>
    /// Same structure as the studio builder, but the regularity set is
    /// AllUncontextualWithControlMode and there is no numbered default-source block.
    /// </summary>
    private ControlGroup BuildControlMonitorControlGroup()
    {
        var parent = new ControlGroup(
            new ControlGroupId(Groups.ControlMonitorControlGroup, AssignerRegularity.AllUncontextualWithControlMode),
            AssignerControlLocation.SurfaceParameterDisplayOnly);

        // One child group per value yielded for AllUncontextualWithControlMode, each carrying that
        // value in its id.
        foreach (int regularity in AssignerRegularityHelper.AllRegulars(AssignerRegularity.AllUncontextualWithControlMode))
        {
            var controlGroup = new ControlGroup(
                new ControlGroupId(Groups.ControlMonitorControlGroup, AssignerRegularity.AllUncontextualWithControlMode,
                    regularity), AssignerControlLocation.SurfaceParameterDisplayOnly);

            // Ten fixed control-room controls, parallel to the studio's fixed set.
            controlGroup
                .AddControl(Tokens.PathLiveSetup.ControlRoom.SourceInputRouteInhibit)
                .AddControl(Tokens.PathLiveSetup.ControlRoom.PathLive)
                .AddControl(Tokens.PathLiveSetup.ControlRoom.PathLiveTest)
                .AddControl(Tokens.PathLiveSetup.ControlRoom.TransmissionModeOff)
                .AddControl(Tokens.PathLiveSetup.ControlRoom.TransmissionModeRehearse)
                .AddControl(Tokens.PathLiveSetup.ControlRoom.TransmissionModeOnAir)
                .AddControl(Tokens.PathLiveSetup.ControlRoom.InihibitRoutingChanges)
                .AddControl(Tokens.PathLiveSetup.ControlRoom.UseGlobalSourceTags)
                .AddControl(Tokens.PathLiveSetup.ControlRoom.UseGlobalSourcePaths)
                .AddControl(Tokens.PathLiveSetup.ControlRoom.UseGlobalDestPaths);

            // Each output has a single DefaultSource token, not 24 numbered ones. A control-room
            // child therefore totals 10 + 3 × 9 + 4 + 12 + 1 = 54 AddControl calls.
            for (int i = 1; i <= MaxOutputsPerDestination; ++i)
            {
                controlGroup
                    .AddControl(Tokens.PathLiveSetup.ControlRoom.InhibitSourceSelectorChanges, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.ControlRoom.InhibitToneToPathInput, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.ControlRoom.InhibitBusTone, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.ControlRoom.InhibitBusIdent, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.ControlRoom.InhibitBusTalkback, instanceOffset: i)
                    // for monitor section
                    .AddControl(Tokens.PathLiveSetup.ControlRoom.DefaultSource, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.ControlRoom.DefaultSourceIsActive, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.ControlRoom.MonitorDim, instanceOffset: i)
                    .AddControl(Tokens.PathLiveSetup.ControlRoom.MonitorCut, instanceOffset: i);
            }

            // Per-source trigger-path controls, offsets 1 to 4.
            for (int i = 1; i <= SourcesPerDestination; ++i)
            {
                controlGroup.AddControl(Tokens.PathLiveSetup.ControlRoom.TriggerPath.AssignedPath.RegularityRegular,
                    instanceOffset: i);
            }

            // Per-destination transmit-bus controls, offsets 1 to 12.
            for (int i = 1; i <= DestinationsPerServer; ++i)
            {
                controlGroup.AddControl(Tokens.PathLiveSetup.ControlRoom.TransmitBus.AssignedPath.RegularityRegular,
                    instanceOffset: i);
            }

            controlGroup.AddControl(Tokens.PathLiveSetup.ControlRoom.PathLiveSourceRoutingTags);

            // Each finished regularity child is attached to the control-monitor parent.
            parent.AddControlGroup(controlGroup);
        }

        return parent;
    }

    /// <summary>
    /// Function-side twin of BuildControlMonitorControlGroup. It gives each
    /// AllUncontextualWithControlMode value a 54-entry function group.
    /// </summary>
    private FunctionGroup BuildControlMonitorFunctionGroup()
    {
        var parent = new FunctionGroup(new FunctionGroupId(Groups.ControlMonitorFunctionGroup,
            AssignerRegularity.AllUncontextualWithControlMode));

        foreach (int regularity in AssignerRegularityHelper.AllRegulars(AssignerRegularity.AllUncontextualWithControlMode))
        {
            var functionGroup = new FunctionGroup(new FunctionGroupId(Groups.ControlMonitorFunctionGroup,
                AssignerRegularity.AllUncontextualWithControlMode, regularity));

            // Ten fixed functions, matching the fixed control-room controls in count.
            functionGroup
                .AddFunction("PathLiveSourceInputRouteInhibit")
                .AddFunction("PathLive")
                .AddFunction("PathLiveTest")
                .AddFunction("TransmissionModeOff")
                .AddFunction("TransmissionModeRehearsal")
                .AddFunction("TransmissionModeOnAir")
                .AddFunction("PathLiveSourceInputRouteInhibit")
                .AddFunction("PathLiveUseGlobalSourceTags")
                .AddFunction("PathLiveUseGlobalSourcePaths")
                .AddFunction("PathLiveUseGlobalDestPaths");

            // Nine functions per output. The default source is a single function here, as on the
            // control side.
            for (int i = 0; i < MaxOutputsPerDestination; ++i)
            {
                functionGroup
                    .AddFunction("PathLiveMonitorSectionSourceInhibit",
                        instanceOffset: i)
                    .AddFunction("TransmissionModePathInputToneInhibit",
                        instanceOffset: i)
                    .AddFunction("TransmissionModeBusToneInhibit", instanceOffset: i)
                    .AddFunction("TransmissionModeBusIdentInhibit", instanceOffset: i)
                    .AddFunction("TransmissionModeBusTalkbackInhibit",
                        instanceOffset: i)
                    .AddFunction("PathLiveMonitorSectionDefaultSource",
                        instanceOffset: i)
                    .AddFunction("PathLiveMonitorSectionApplyDefaultSource",
                        instanceOffset: i)
                    .AddFunction("PathLiveMonitorSectionDim", instanceOffset: i)
                    .AddFunction("PathLiveMonitorSectionCut", instanceOffset: i);
            }

            // Source-path and destination-path functions, as at the other levels.
            for (int i = 1; i <= SourcesPerDestination; ++i)
            {
                functionGroup.AddFunction("PathLiveSourcePath", instanceOffset: i);
            }

            for (int i = 1; i <= DestinationsPerServer; ++i)
            {
                functionGroup.AddFunction("PathLiveDestPath", instanceOffset: i);
            }

            functionGroup.AddFunction("PathLiveSourceRoutingTags");

            // Each finished child is added under the control-monitor parent, which the caller then
            // nests inside the studio group.
            parent.AddFunctionGroup(functionGroup);
        }

        return parent;
    }

    /// <summary>
    /// Number of per-output repeats at every level in both hierarchies. Raising it multiplies each
    /// output block; at the studio level each extra output adds 33 entries.
    /// </summary>
    private const int MaxOutputsPerDestination = 3;
    /// <summary>
    /// Numbered default sources per output, used only by the studio builders.
    /// </summary>
    private const int DefaultSourceCount = 24;
    /// <summary>
    /// Count of transmit-bus controls and destination-path functions in each leaf group.
    /// </summary>
    private const int DestinationsPerServer = 12;
    /// <summary>
    /// Count of trigger-path controls and source-path functions in each leaf group.
    /// </summary>
    private const int SourcesPerDestination = 4;
}
