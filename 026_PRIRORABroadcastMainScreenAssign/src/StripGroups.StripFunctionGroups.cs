/*
 * Builds, for each specifier derived from each layerable path regularity, a tree of assigner
 * function groups that lays out one channel strip. The tree holds snapshot protect and automation
 * slots, input, meters, fader, a routing overview, per-destination routing panels, an upper panel,
 * a lower panel (EQ, pan, dynamics, insert, delay, input section), output context, info and path
 * events. OpenPackage walks PathRegularityConfig.AllLayerablePathRegularities and expands each
 * regularity through GetFunctionGroupSpecifiers. For each specifier it creates a root
 * StripFunctions group and attaches child groups to it in a fixed sequence, naming each one
 * through the specifier's ToFunctionGroupId. Each PathRegularityConfig capability test picks
 * either a real function id or a filler such as NoFunctionId, an off LED or a blank display. In
 * most sections every branch adds the same number of entries, so a group's size and slot order
 * match across regularities.
 */
using System;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.FrontPanel.Shared.Routing;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.Functions;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.UIConfig;


namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class StripGroups : GroupBuilder
    {
        /// <summary>
        /// Builds the strip groups for every specifier in one pass and returns nothing. The only
        /// effects visible here are the groups it links together and the AllocateSelection and
        /// SaveEditor calls made for each specifier.
        /// </summary>
        void OpenPackage()
        {
            // SelectMany flattens the specifiers from every layerable regularity into one
            // sequence. A regularity that yields several specifiers gets one full strip tree per
            // specifier, and one that yields none adds nothing. Each specifier supplies the
            // Regularity and Regular values that the bound entries below receive.
            foreach (var stripRegularity in PathRegularityConfig.AllLayerablePathRegularities.SelectMany(regularity => GetFunctionGroupSpecifiers(regularity)))
            {
                // Root group for this specifier, with the name StripFunctions. Every later panel
                // group is attached to it or to a group beneath it.
                var regularFunctions = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions"));
                // These two values are passed to most bound entries in the first sections. Entries
                // that pass AssignerRegularity.Screen, Master, None or Format instead are not tied
                // to this strip.
                var regularity = stripRegularity.Regularity;
                var regular = stripRegularity.Regular;

                // Called once per specifier, before any of that specifier's groups are built.
                AllocateSelection(stripRegularity);

                // The root's first entries form a block of exactly six in each of the three
                // branches. Dynamic automation is tested first, so it wins when a regularity also
                // has snapshot protect. Both of the first two branches put PathSnapshotProtect in
                // slot one, so that slot means the same thing in either case.
                if (PathRegularityConfig.HasDynamicAutomation(regularity))
                {
                    regularFunctions.AddFunction("PathSnapshotProtect", regularity, regular,
                    functionLocation: AssignerFunctionLocation.ScreenContext);
                    // Slot two stays empty even with automation present, which keeps
                    // AutomationInWrite in slot three.
                    regularFunctions.AddFunction(NoFunctionId);
                    regularFunctions.AddFunction("AutomationInWrite", regularity, regular,
                    functionLocation: AssignerFunctionLocation.ScreenContext);
                    // AutomationEnable is bound to AssignerRegularity.Master with index 0 rather
                    // than to this strip, so every strip with dynamic automation points at the
                    // same target in slot four.
                    regularFunctions.AddFunction("AutomationEnable", AssignerRegularity.Master, 0,
                    functionLocation: AssignerFunctionLocation.ScreenContext);
                    regularFunctions.AddFunction("AutomationProtectBlockedWrite", regularity, regular,
                    functionLocation: AssignerFunctionLocation.ScreenContext);
                    regularFunctions.AddFunction("AutomationReplay", regularity, regular,
                    functionLocation: AssignerFunctionLocation.ScreenContext);
                }
                else if (PathRegularityConfig.HasSnapshotProtect(regularity))
                {
                    regularFunctions.AddFunction("PathSnapshotProtect", regularity, regular,
                    functionLocation: AssignerFunctionLocation.ScreenContext);
                    // Five fillers pad the block to six entries, the same as the automation
                    // branch.
                    regularFunctions.AddFunction(NoFunctionId);
                    regularFunctions.AddFunction(NoFunctionId);
                    regularFunctions.AddFunction(NoFunctionId);
                    regularFunctions.AddFunction(NoFunctionId);
                    regularFunctions.AddFunction(NoFunctionId);
                }
                else
                {
                    // With neither snapshot protect nor automation, six fillers keep the block at
                    // its fixed size.
                    regularFunctions.AddFunction(NoFunctionId);
                    regularFunctions.AddFunction(NoFunctionId);
                    regularFunctions.AddFunction(NoFunctionId);
                    regularFunctions.AddFunction(NoFunctionId);
                    regularFunctions.AddFunction(NoFunctionId);
                    regularFunctions.AddFunction(NoFunctionId);
                }

                // Path protect child group, attached to the root first. It holds 14 entries on
                // every path, so each protect function keeps its slot whatever sections the
                // regularity has.
                var pathProtectGroup = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.PathProtect"));
                regularFunctions.AddFunctionGroup(pathProtectGroup);

                if (PathRegularityConfig.HasSnapshotProtect(regularity))
                {
                    // Protect entries pass the strip's regularity and regular plus an explicit 0
                    // as the fourth argument. The root entries above pass a function location
                    // instead.
                    pathProtectGroup.AddFunction("PathSnapshotProtectInput", regularity, regular, 0);

                    // From here each section test adds one entry or one filler, and dynamics adds
                    // two. This fixes the positions: input is entry 1, fader mute 2, EQ 3, panning
                    // 4, delay 5, and dynamics 6 and 7.
                    if (PathRegularityConfig.HasFader(regularity))
                    {
                        pathProtectGroup.AddFunction("PathSnapshotProtectFaderPathMute", regularity, regular, 0);
                    }
                    else pathProtectGroup.AddFunction(NoFunctionId);

                    if (PathRegularityConfig.HasEQ(regularity))
                    {
                        pathProtectGroup.AddFunction("PathSnapshotProtectEQFilters", regularity, regular, 0);
                    }
                    else
                        pathProtectGroup.AddFunction(NoFunctionId);

                    if (PathRegularityConfig.HasPan(regularity))
                    {
                        pathProtectGroup.AddFunction("PathSnapshotProtectPanning", regularity, regular, 0);
                    }
                    else
                        pathProtectGroup.AddFunction(NoFunctionId);

                    if (PathRegularityConfig.HasDelay(regularity))
                    {
                        pathProtectGroup.AddFunction("PathSnapshotProtectDelay", regularity, regular, 0);
                    }
                    else
                        pathProtectGroup.AddFunction(NoFunctionId);

                    if (PathRegularityConfig.HasDynamics(regularity))
                    {
                        // Both dynamics protect entries depend on the single HasDynamics test, so
                        // they appear or vanish together.
                        pathProtectGroup.AddFunction("PathSnapshotProtectDynamics1", regularity, regular, 0);
                        pathProtectGroup.AddFunction("PathSnapshotProtectDynamics2", regularity, regular, 0);
                    }
                    else
                    {
                        pathProtectGroup.AddFunction(NoFunctionId);
                        pathProtectGroup.AddFunction(NoFunctionId);
                    }

                    // Six fillers take entries 8 to 13, so the display indicator always lands at
                    // entry 14. Putting a new protect function into one of these slots replaces a
                    // filler without moving the indicator.
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);

                    pathProtectGroup.AddFunction("PathSnapshotProtectDisplayIndicator", regularity, regular, 0);
                }
                else
                {
                    // Without snapshot protect, the same 14 slots are all NoFunctionId, so the
                    // group keeps its size.
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                    pathProtectGroup.AddFunction(NoFunctionId);
                }

                // Capability flags are read once per specifier here. They are reused by the Trim
                // and Mic passes below and by the lower panel's input section.
                var hasSingleTrim = PathRegularityConfig.HasSingleTrim(regularity);
                var hasStandardInput = PathRegularityConfig.HasStandardInput(regularity);
                var hasPolarityInvert = PathRegularityConfig.HasPolarityInvert(regularity);
                var hasRecordReturnInput = PathRegularityConfig.HasRecordReturnInputFunctions(regularity);
                var isDawControlRegularity = PathRegularityConfig.IsDawControlPath(regularity);
                var hasDawControlFunctions = PathRegularityConfig.HasDawControlFunctions(regularity);
                // Display entry built from a regularity label. For a slave regularity the label
                // comes from GetMasterRegularity, otherwise from the regularity itself, so a slave
                // and its master give the same label here.
                var blankDisplayFunction = CommonFunctionStore.GetDisplayFunctionId(
                    (AssignerRegularityHelper.IsSlaveRegularity(regularity) ? regularity.GetMasterRegularity() : regularity).Label());
                // Format display for this exact regularity and regular. It sits in slot four of
                // both input passes, beside the label display.
                var blankRegularFormatDisplayFunction = CommonTempestFunctionStore.GetRegularFormatDisplayFunction(regularity, regular);

                // Each of the two passes builds a 17-entry group with the same layout. Only slot
                // nine differs: the Trim pass puts Trim there when there is a single trim, and the
                // Mic pass puts Gain there when there is standard input.
                foreach (var subSection in new[] { "Trim", "Mic" })
                {
                    var subSectionFunctions = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.Input." + subSection));
                    // Only the Trim pass attaches its group to the root here, under the name
                    // Input.
                    if (subSection == "Trim") regularFunctions.AddFunctionGroup(subSectionFunctions, "Input");

                    // Slot one is always an LED rather than a filler. It is on for DAW control
                    // paths and off for all others.
                    subSectionFunctions.AddFunction(isDawControlRegularity ? LedOnId : LedOffId);
                    // SelectInput is bound to AssignerRegularity.Screen at index 0 with the
                    // ScreenSelector location, so it is not tied to this strip's regularity.
                    subSectionFunctions.AddFunction("SelectInput", AssignerRegularity.Screen, 0, 0,
                        functionLocation: AssignerFunctionLocation.ScreenSelector);
                    subSectionFunctions.AddFunction(blankDisplayFunction);
                    subSectionFunctions.AddFunction(blankRegularFormatDisplayFunction);
                    // Phantom power, source A/B select and the LED in slot eight all follow
                    // hasStandardInput, while polarity has its own flag. Each slot gets either its
                    // function or a filler.
                    if (hasStandardInput)
                    {
                        subSectionFunctions.AddFunction("PhantomPower");
                    }
                    else
                    {
                        subSectionFunctions.AddFunction(NoFunctionId);
                    }
                    if (hasPolarityInvert)
                    {
                        subSectionFunctions.AddFunction("InputPolarity");
                    }
                    else subSectionFunctions.AddFunction(NoFunctionId);
                    if (hasStandardInput)
                    {
                        subSectionFunctions.AddFunction("SourceABSelect");
                    }
                    else subSectionFunctions.AddFunction(NoFunctionId);
                    // Unlike the fillers around it, slot eight always holds an LED id, lit when
                    // the path has standard input.
                    subSectionFunctions.AddFunction(hasStandardInput ? LedOnId : LedOffId);

                    // This is the only slot where the two passes differ. A subsection name other
                    // than Trim or Mic would add nothing here and leave that group one entry
                    // short.
                    if (subSection == "Trim")
                    {
                        if (hasSingleTrim)
                        {
                            subSectionFunctions.AddFunction("Trim");
                        }
                        else
                            subSectionFunctions.AddFunction(NoFunctionId);
                    }
                    else if (subSection == "Mic")
                    {
                        if (hasStandardInput)
                            subSectionFunctions.AddFunction("Gain");
                        else
                            subSectionFunctions.AddFunction(NoFunctionId);
                    }

                    // Record return gets one slot, filled only when the regularity has record
                    // return input functions.
                    if (hasRecordReturnInput)
                    {
                        subSectionFunctions.AddFunction("RecordReturnActive");
                    }
                    else subSectionFunctions.AddFunction(NoFunctionId);

                    // Label and colour LED are added on every path at the screen context location,
                    // in slots 11 and 12.
                    subSectionFunctions.AddFunction("PathLabel", functionLocation: AssignerFunctionLocation.ScreenContext);
                    subSectionFunctions.AddFunction("PathColourLed", functionLocation: AssignerFunctionLocation.ScreenContext);

                    // DAW select, record arm and auto mode come as a set of three or as three
                    // fillers, in slots 13 to 15.
                    if (hasDawControlFunctions)
                    {
                        subSectionFunctions.AddFunction("DawSel");
                        subSectionFunctions.AddFunction("RecArm");
                        subSectionFunctions.AddFunction("AutoMode");
                    }
                    else
                    {
                        subSectionFunctions.AddFunction(NoFunctionId);
                        subSectionFunctions.AddFunction(NoFunctionId);
                        subSectionFunctions.AddFunction(NoFunctionId);
                    }

                    // RF power and battery bars follow the standard-input flag, with two entries
                    // either way, closing the group at 17.
                    if (hasStandardInput)
                    {
                        subSectionFunctions.AddFunction("RFPowerBars");
                        subSectionFunctions.AddFunction("BatteryBars");
                    }
                    else
                    {
                        subSectionFunctions.AddFunction(NoFunctionId);
                        subSectionFunctions.AddFunction(NoFunctionId);
                    }
                }

                // The meter group exists here only as an id, attached to the root by that id; no
                // meter entries are added in this method. The same id is then passed to
                // SaveEditor.
                var meterGroupId = new FunctionGroupId(stripRegularity.ToFunctionGroupId("StripFunctions.Meters"));
                regularFunctions.AddFunctionGroup(meterGroupId);
                SaveEditor(meterGroupId);

                # region Fader Panel
                var faderPanelFunctions = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.FaderPanel"));
                regularFunctions.AddFunctionGroup(faderPanelFunctions);

                // The fader panel holds 12 entries on every path: the lock entry, two FaderGain
                // entries around a filler, the second-fader slot, VPot, a mute-or-LED slot, VCA,
                // FaderToZero, two solo slots and a final FaderMute.
                faderPanelFunctions.AddFunction(GroupSharedFunctions.LockDisabledFunction.Id);

                faderPanelFunctions.AddFunction("FaderGain", functionLocation: AssignerFunctionLocation.ScreenContext);
                faderPanelFunctions.AddFunction(NoFunctionId);
                faderPanelFunctions.AddFunction("FaderGain", functionLocation: AssignerFunctionLocation.ScreenContext);

                // Slot five holds FaderGain2 only for regularities with a second fader.
                if (PathRegularityConfig.HasSecondFader(regularity))
                {
                    faderPanelFunctions.AddFunction("FaderGain2", functionLocation: AssignerFunctionLocation.ScreenContext);
                }
                else
                    faderPanelFunctions.AddFunction(NoFunctionId);

                if (PathRegularityConfig.HasDawControlFunctions(regularity))
                {
                    faderPanelFunctions.AddFunction("VPot", functionLocation: AssignerFunctionLocation.ScreenContext);
                }
                else faderPanelFunctions.AddFunction(NoFunctionId);

                // DAW control paths get a switched-off LED in slot seven, where other paths get
                // FaderMute. The FaderMute at the end of the panel is added for every path.
                if (PathRegularityConfig.IsDawControlPath(regularity))
                {
                    faderPanelFunctions.AddFunction(LedOffId);
                }
                else
                    faderPanelFunctions.AddFunction("FaderMute", functionLocation: AssignerFunctionLocation.ScreenContext);

                // VcaInRegulars appears only when ControlledByVcas is true for the regularity,
                // otherwise slot eight is a filler.
                if (PathRegularityConfig.ControlledByVcas(regularity))
                {
                    faderPanelFunctions.AddFunction("VcaInRegulars", functionLocation: AssignerFunctionLocation.ScreenContext);
                }
                else faderPanelFunctions.AddFunction(NoFunctionId);

                faderPanelFunctions.AddFunction("FaderToZero", functionLocation: AssignerFunctionLocation.ScreenContext);

                // The two solo slots are chosen in priority order: AFL/PFL, then solo in place,
                // then plain solo, else two fillers. A regularity with both AFL/PFL and solo in
                // place gets CombinedAFLSIP at the Shortcut location followed by PFL. One with
                // only solo in place gets SIP followed by a filler.
                if (PathRegularityConfig.HasAflPfl(regularity))
                {
                    if (PathRegularityConfig.HasSoloInPlace(regularity))
                    {
                        faderPanelFunctions.AddFunction("CombinedAFLSIP", functionLocation: AssignerFunctionLocation.Shortcut);
                    }
                    else
                        faderPanelFunctions.AddFunction("AFL", functionLocation: AssignerFunctionLocation.ScreenContext);
                    faderPanelFunctions.AddFunction("PFL", functionLocation: AssignerFunctionLocation.ScreenContext);
                }
                else if (PathRegularityConfig.HasSoloInPlace(regularity))
                {
                    faderPanelFunctions.AddFunction("SIP", functionLocation: AssignerFunctionLocation.ScreenContext);
                    faderPanelFunctions.AddFunction(NoFunctionId);
                }
                else if (PathRegularityConfig.HasSolo(regularity))
                {
                    faderPanelFunctions.AddFunction("Solo", functionLocation: AssignerFunctionLocation.ScreenContext);
                    faderPanelFunctions.AddFunction(NoFunctionId);
                }
                else
                {
                    faderPanelFunctions.AddFunction(NoFunctionId);
                    faderPanelFunctions.AddFunction(NoFunctionId);
                }

                faderPanelFunctions.AddFunction("FaderMute", functionLocation: AssignerFunctionLocation.ScreenContext);
                # endregion

                # region Routing Overview
                // The routing overview always holds six entries: master, stem, aux, two for
                // mix-minus, then track bus. Route entries are added with subtype 0.
                var overviewFunctions = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.RoutingOverview"));
                regularFunctions.AddFunctionGroup(overviewFunctions);

                if (PathRegularityConfig.RoutesToMasters(regularity))
                {
                    overviewFunctions.AddFunction("PerMasterRouteInRegulars", subtype: 0);
                }
                else
                    overviewFunctions.AddFunction(NoFunctionId);

                if (PathRegularityConfig.RoutesToStems(regularity))
                {
                    overviewFunctions.AddFunction("PerStemRouteInRegulars", subtype: 0);
                }
                else
                    overviewFunctions.AddFunction(NoFunctionId);

                if (PathRegularityConfig.RoutesToAuxes(regularity))
                {
                    overviewFunctions.AddFunction("PerAuxRouteInRegulars", subtype: 0);
                }
                else
                    overviewFunctions.AddFunction(NoFunctionId);

                // Mix-minus takes two slots: the route entry, plus an LED lit when the regularity
                // routes to mix-minuses subtractively. Without mix-minus routing both slots are
                // fillers.
                if (PathRegularityConfig.RoutesToMixMinuses(regularity))
                {
                    overviewFunctions.AddFunction("PerMixMinusRouteInRegulars", subtype: 0);
                    overviewFunctions.AddFunction(
                        PathRegularityConfig.RoutesToMixMinusesSubtractively(regularity) ? LedOnId : LedOffId);
                }
                else
                {
                    overviewFunctions.AddFunction(NoFunctionId);
                    overviewFunctions.AddFunction(NoFunctionId);
                }

                if (PathRegularityConfig.RoutesToTrackBusses(regularity))
                {
                    overviewFunctions.AddFunction("PerTrackBusRouteInRegulars", subtype: 0);
                }
                else
                    overviewFunctions.AddFunction(NoFunctionId);

                // The four arrays below are parallel: one index picks the destination regularity,
                // the panel group name, the per-bus group suffix and the paging function. Adding
                // or reordering a destination means changing all four at the same position.
                // Otherwise names and paging get paired with the wrong destination.
                var destinationRegularities = new[]
                {
                AssignerRegularity.AuxOutput,
                AssignerRegularity.StemOutput,
                AssignerRegularity.MasterOutput,
                AssignerRegularity.TrackMixMinus,
                AssignerRegularity.TrackBus
            };

                var routingPanelGroupNames = new[]
                {
                "AuxPanel",
                "StemPanel",
                "MasterPanel",
                "MixMinusPanel",
                "TrackBusPanel"
            };
                var routingFunctionGroupNames = new[]
                {
                "PerAux",
                "PerStem",
                "PerMaster",
                "PerMixMinus",
                "PerTrackBus"
            };
                var pagingFunctions = new[]
                {
                    GroupSharedFunctions.AuxUpperPanelPagingFunction,
                    GroupSharedFunctions.StemUpperPanelPagingFunction,
                    GroupSharedFunctions.MasterUpperPanelPagingFunction,
                    GroupSharedFunctions.MixMinusUpperPanelPagingFunction,
                    GroupSharedFunctions.TrackBusUpperPanelPagingFunction
                };

                // Builds one panel group per destination, five in all. They are attached to the
                // root after the routing overview, in array order.
                for (var destinationIndex = 0; destinationIndex < destinationRegularities.Count(); destinationIndex++)
                {
                    var groupName = routingPanelGroupNames[destinationIndex];
                    var destinationRegularity = destinationRegularities[destinationIndex];
                    var destinationGroupSuffix = routingFunctionGroupNames[destinationIndex];
                    var destinationPagingFunction = pagingFunctions[destinationIndex];
                    // True only when the destination at this index is a kind the strip routes to.
                    // At index 1 (StemOutput), for example, the flag equals RoutesToStems when
                    // IsStem accepts StemOutput and none of the other kind tests do.
                    var includeRegularityInGroup =
                        (PathRegularityConfig.IsAux(destinationRegularity) && PathRegularityConfig.RoutesToAuxes(regularity)) ||
                        (PathRegularityConfig.IsStem(destinationRegularity) && PathRegularityConfig.RoutesToStems(regularity)) ||
                        (PathRegularityConfig.IsMaster(destinationRegularity) && PathRegularityConfig.RoutesToMasters(regularity)) ||
                        (PathRegularityConfig.IsMixMinus(destinationRegularity) && PathRegularityConfig.RoutesToMixMinuses(regularity)) ||
                        (PathRegularityConfig.IsTrackBus(destinationRegularity) && PathRegularityConfig.RoutesToTrackBusses(regularity));

                    // Aux panel names get a further suffix. Index 0 gives
                    // AuxPanelFunctions.PerAux, while index 1 gives StemPanelFunctions.
                    var panelGroupName = groupName + (PathRegularityConfig.IsAux(destinationRegularity) ? "Functions.PerAux" : "Functions");
                    var panelGroup = new FunctionGroup(stripRegularity.ToFunctionGroupId(panelGroupName));
                    regularFunctions.AddFunctionGroup(panelGroup);

                    // The panel's first entry is the destination's paging range function. It is
                    // added whether or not the strip routes to that destination.
                    panelGroup.AddFunction(destinationPagingFunction.RangeFunctionId);

                    // Each panel gets eight children: a BusPageFunctionGroup for each destination
                    // index 0 to 7, or a blank group. A strip that cannot route to a destination
                    // still gets the range entry plus eight blank children, so every panel has
                    // nine members.
                    for (var destination = 0; destination < 8; destination++)
                    {
                        if (includeRegularityInGroup)
                        {
                            // The bus page group id is built from BusFunctions plus the suffix and
                            // the destination index, for example BusFunctionsPerStem with index 3.
                            // The group is given this destination's paging function.
                            var destinationGroup =
                                new BusPageFunctionGroup(
                                    stripRegularity.ToFunctionGroupId("BusFunctions" + destinationGroupSuffix, destination),
                                    destinationPagingFunction);
                            panelGroup.AddFunctionGroup(destinationGroup);

                            // PathLabel here uses AssignerRegularity.None with index -1, as do
                            // BusSelectAndSelectBus and PathInUse below, rather than the strip's
                            // regularity.
                            destinationGroup.AddFunction("PathLabel", AssignerRegularity.None, -1, 0);
                            // Auxes get a filler in slot two. Other destinations get a format
                            // entry named from the destination regularity's string form followed
                            // by IndexFormat, bound to AssignerRegularity.Format at the
                            // ScreenSelector location.
                            if (PathRegularityConfig.IsAux(destinationRegularity))
                            {
                                destinationGroup.AddFunction(NoFunctionId);
                            }
                            else
                                destinationGroup.AddFunction(destinationRegularity + "IndexFormat", AssignerRegularity.Format, 0, -1,
                                    AssignerFunctionLocation.ScreenSelector);

                            destinationGroup.AddFunction("BusSelectAndSelectBus", AssignerRegularity.None, -1, 0,
                                functionLocation: AssignerFunctionLocation.ScreenSelector);
                            // RouteIn and each per-kind route entry below use subtype -2.
                            destinationGroup.AddFunction("RouteIn", subtype: -2);
                            destinationGroup.AddFunction("PathInUse", AssignerRegularity.None, -1, 0);
                            // The tail differs by destination kind. Mix-minus adds one LED for
                            // subtractive routing; aux adds feed, pan width, pan left/right and
                            // gain; stem adds feed and gain; master and track bus add nothing. Bus
                            // groups of different kinds therefore have different lengths.
                            if (PathRegularityConfig.IsMixMinus(destinationRegularity))
                            {
                                destinationGroup.AddFunction(
                                    PathRegularityConfig.RoutesToMixMinusesSubtractively(regularity)
                                        ? LedOnId
                                        : LedOffId);
                            }
                            else if (PathRegularityConfig.IsAux(destinationRegularity))
                            {
                                destinationGroup.AddFunction("RouteFeed", subtype: -2);
                                destinationGroup.AddFunction("PanWidth", subtype: -2);
                                destinationGroup.AddFunction("PanLeftRight", subtype: -2);
                                destinationGroup.AddFunction("RouteGain", subtype: -2);
                            }
                            else if (PathRegularityConfig.IsStem(destinationRegularity))
                            {
                                destinationGroup.AddFunction("RouteFeed", subtype: -2);
                                destinationGroup.AddFunction("RouteGain", subtype: -2);
                            }
                        }
                        else
                            panelGroup.AddBlankFunctionGroup();

                    }
                }

                // The upper panel holds 19 entries: fader select, fader, mute, then three per
                // destination kind, then a final routing-view selector. The kinds run in the order
                // master, track bus, stem, mix-minus, aux, which differs from the routing panel
                // order above.
                var upperPanelGroup = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.UpperPanel"));
                regularFunctions.AddFunctionGroup(upperPanelGroup);

                upperPanelGroup.AddFunction("SelectUpperPanelFader", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                upperPanelGroup.AddFunction("SelectFader", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                upperPanelGroup.AddFunction("FaderMute", functionLocation: AssignerFunctionLocation.ScreenContext);

                // Each destination kind adds its upper-panel select, select and route-in entries,
                // or three fillers when the strip does not route there.
                if (PathRegularityConfig.RoutesToMasters(regularity))
                {
                    upperPanelGroup.AddFunction("SelectUpperPanelMaster", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    upperPanelGroup.AddFunction("SelectMaster", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    upperPanelGroup.AddFunction("PerMasterRouteInRegulars", functionLocation: AssignerFunctionLocation.ScreenContext);
                }
                else
                {
                    upperPanelGroup.AddFunction(NoFunctionId);
                    upperPanelGroup.AddFunction(NoFunctionId);
                    upperPanelGroup.AddFunction(NoFunctionId);
                }

                if (PathRegularityConfig.RoutesToTrackBusses(regularity))
                {
                    upperPanelGroup.AddFunction("SelectUpperPanelTrackBus", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    upperPanelGroup.AddFunction("SelectTrackBus", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    upperPanelGroup.AddFunction("PerTrackBusRouteInRegulars", functionLocation: AssignerFunctionLocation.ScreenContext);
                }
                else
                {
                    upperPanelGroup.AddFunction(NoFunctionId);
                    upperPanelGroup.AddFunction(NoFunctionId);
                    upperPanelGroup.AddFunction(NoFunctionId);
                }

                if (PathRegularityConfig.RoutesToStems(regularity))
                {
                    upperPanelGroup.AddFunction("SelectUpperPanelStem", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    upperPanelGroup.AddFunction("SelectStem", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    upperPanelGroup.AddFunction("PerStemRouteInRegulars", functionLocation: AssignerFunctionLocation.ScreenContext);
                }
                else
                {
                    upperPanelGroup.AddFunction(NoFunctionId);
                    upperPanelGroup.AddFunction(NoFunctionId);
                    upperPanelGroup.AddFunction(NoFunctionId);
                }

                if (PathRegularityConfig.RoutesToMixMinuses(regularity))
                {
                    upperPanelGroup.AddFunction("SelectUpperPanelMixMinus", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    upperPanelGroup.AddFunction("SelectMixMinus", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    upperPanelGroup.AddFunction("PerMixMinusRouteInRegulars", functionLocation: AssignerFunctionLocation.ScreenContext);
                }
                else
                {
                    upperPanelGroup.AddFunction(NoFunctionId);
                    upperPanelGroup.AddFunction(NoFunctionId);
                    upperPanelGroup.AddFunction(NoFunctionId);
                }
                if (PathRegularityConfig.RoutesToAuxes(regularity))
                {
                    upperPanelGroup.AddFunction("SelectUpperPanelAux", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    upperPanelGroup.AddFunction("SelectAux", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    upperPanelGroup.AddFunction("PerAuxRouteInRegulars", functionLocation: AssignerFunctionLocation.ScreenContext);
                }
                else
                {
                    upperPanelGroup.AddFunction(NoFunctionId);
                    upperPanelGroup.AddFunction(NoFunctionId);
                    upperPanelGroup.AddFunction(NoFunctionId);
                }

                // The routing-view selector is the last upper-panel entry on every path.
                upperPanelGroup.AddFunction("SelectUpperPanelRoutingView", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                # endregion

                #region Common Columns
                // Lower panel children, in order: the EQ panel, the pan panel, the dynamics panel
                // or a 52-entry blank group, the insert panel, the delay panel or a 4-entry blank
                // group, and the input section.
                var lowerPanelGroup = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.LowerPanel"));
                regularFunctions.AddFunctionGroup(lowerPanelGroup);

                # region Filter (EQ) Panel
                var filterPanelFunctions = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.EQPanel"));
                lowerPanelGroup.AddFunctionGroup(filterPanelFunctions);

                // Seven entries either way. With EQ these are the selector, filter graph with
                // subtypes 1 and 2, and EQ graph with subtypes 1 to 4; without EQ they are seven
                // fillers.
                if (PathRegularityConfig.HasEQ(regularity))
                {
                    filterPanelFunctions.AddFunction("SelectEQ", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    filterPanelFunctions.AddFunction("FilterGraph", subtype: 1);
                    filterPanelFunctions.AddFunction("FilterGraph", subtype: 2);
                    filterPanelFunctions.AddFunction("EQGraph", subtype: 1);
                    filterPanelFunctions.AddFunction("EQGraph", subtype: 2);
                    filterPanelFunctions.AddFunction("EQGraph", subtype: 3);
                    filterPanelFunctions.AddFunction("EQGraph", subtype: 4);
                }
                else
                {
                    filterPanelFunctions.AddFunction(NoFunctionId);
                    filterPanelFunctions.AddFunction(NoFunctionId);
                    filterPanelFunctions.AddFunction(NoFunctionId);
                    filterPanelFunctions.AddFunction(NoFunctionId);
                    filterPanelFunctions.AddFunction(NoFunctionId);
                    filterPanelFunctions.AddFunction(NoFunctionId);
                    filterPanelFunctions.AddFunction(NoFunctionId);
                }
                # endregion

                # region Pan Panel
                var panPanelFunctions = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.PanPanel"));
                lowerPanelGroup.AddFunctionGroup(panPanelFunctions);

                // Twelve entries either way: the selector, four basic pan controls, two
                // top-speaker controls and five theta controls, with fillers for any part not
                // supported.
                if (PathRegularityConfig.HasPan(regularity))
                {
                    panPanelFunctions.AddFunction("SelectPanner", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    panPanelFunctions.AddFunction("PanLeftRight");
                    panPanelFunctions.AddFunction("PanWidth");
                    panPanelFunctions.AddFunction("PanFrontRear");
                    panPanelFunctions.AddFunction("PanDepth");
                    // Top speaker and theta pan depend on the global Options flags, not on the
                    // regularity, so every path with pan makes the same choice here.
                    if (Options.Options.SupportsTopSpeakers)
                    {
                        panPanelFunctions.AddFunction("PanBottomTop");
                        panPanelFunctions.AddFunction("PanHeight");
                    }
                    else
                    {
                        panPanelFunctions.AddFunction(NoFunctionId);
                        panPanelFunctions.AddFunction(NoFunctionId);
                    }
                    if (Options.Options.SupportsThetaPan)
                    {
                        panPanelFunctions.AddFunction("PanThetaMode");
                        panPanelFunctions.AddFunction("PanThetaAngle");
                        panPanelFunctions.AddFunction("PanThetaSpread");
                        panPanelFunctions.AddFunction("PanThetaWidth");
                        panPanelFunctions.AddFunction("PanThetaWidthSourceIncludesRear");
                    }
                    else
                    {
                        panPanelFunctions.AddFunction(NoFunctionId);
                        panPanelFunctions.AddFunction(NoFunctionId);
                        panPanelFunctions.AddFunction(NoFunctionId);
                        panPanelFunctions.AddFunction(NoFunctionId);
                        panPanelFunctions.AddFunction(NoFunctionId);
                    }
                }
                else
                {
                    // Twelve fillers match the full pan layout.
                    panPanelFunctions.AddFunction(NoFunctionId);
                    panPanelFunctions.AddFunction(NoFunctionId);
                    panPanelFunctions.AddFunction(NoFunctionId);
                    panPanelFunctions.AddFunction(NoFunctionId);
                    panPanelFunctions.AddFunction(NoFunctionId);
                    panPanelFunctions.AddFunction(NoFunctionId);
                    panPanelFunctions.AddFunction(NoFunctionId);
                    panPanelFunctions.AddFunction(NoFunctionId);
                    panPanelFunctions.AddFunction(NoFunctionId);
                    panPanelFunctions.AddFunction(NoFunctionId);
                    panPanelFunctions.AddFunction(NoFunctionId);
                    panPanelFunctions.AddFunction(NoFunctionId);
                }
                # endregion

                # region Dynamics Panel
                // Unlike the EQ and pan groups, this named group is created only when the
                // regularity has dynamics.
                if (PathRegularityConfig.HasDynamics(regularity))
                {
                    var panelFunctions = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.DynamicsPanel"));
                    lowerPanelGroup.AddFunctionGroup(panelFunctions);

                    // Each pass adds a selector and then 25 chained entries: 26 per pass and 52
                    // for both, the size of the blank group used when there is no dynamics.
                    foreach (var dynamicsFunctionSuffix in new[] { "Dynamics1", "Dynamics2" })
                    {
                        // The selector is bound to AssignerRegularity.Screen, and the chain below
                        // continues from the value this AddFunction call returns.
                        var groupFunctions =
                            panelFunctions.AddFunction(
                                "Select" + dynamicsFunctionSuffix, AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                        // Most entries are named from the pass suffix, for example
                        // Dynamics2CompRatio. The limiter ratio, limiter knee and de-esser knee
                        // entries use fixed names bound to AssignerRegularity.Master index 0, so
                        // both passes point at the same targets in those three slots.
                        groupFunctions.AddFunction(dynamicsFunctionSuffix + "CompIn", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "GateIn", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "DeEsserIn", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "DeEsserMode", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "LimiterMode", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "CompDeEsserGainMeter", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "CompThreshold", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "CompRatio", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "CompKnee", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "CompMakeUp", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "LimiterThreshold", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction("DynamicsLimiterRatio", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.ScreenContext)
                            .AddFunction("DynamicsLimiterKnee", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "LimiterMakeUp", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "DeEsserThreshold", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "DeEsserRatio", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction("DynamicsDeEsserKnee", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "GateThreshold", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "GateRatio", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "GateKnee", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "GateRange", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "GateInvertMode", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "GateGainMeter", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "GateStatusMeter", functionLocation: AssignerFunctionLocation.ScreenContext)
                            .AddFunction(dynamicsFunctionSuffix + "GateIn", functionLocation: AssignerFunctionLocation.ScreenContext);
                    }
                }
                else
                {
                    // A blank group of 52 entries, matching both dynamics passes, added straight
                    // to the lower panel without a DynamicsPanel id.
                    lowerPanelGroup.AddFunctionGroup(GetNoFunctionGroup(52));
                }
                # endregion

                # region Insert Panel
                // The insert panel group is created on every path; its contents depend on
                // HasSingleInsert.
                var insertPanelFunctions = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.InsertPanel"));
                lowerPanelGroup.AddFunctionGroup(insertPanelFunctions);
                
                if (PathRegularityConfig.HasSingleInsert(regularity))
                {
                    // Insert A layout: selector, InsertInA, send and return route names, effect
                    // type, InsertInA again, DSP deallocated status, the routes selector and three
                    // routing selectors. Variable entries follow.
                    insertPanelFunctions.AddFunction("SelectInsert", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    insertPanelFunctions.AddFunction("InsertInA");
                    insertPanelFunctions.AddFunction("Insert Send Route Names");
                    insertPanelFunctions.AddFunction("Insert Return Route Names");
                    // An effect type function for insert A is built with this strip's regularity
                    // and regular, and only its Id is added to the group. The DSP deallocated
                    // status entry below is built the same way.
                    insertPanelFunctions.AddFunction(new InsertEffectTypeFunction(
                        "InsertEffectType.A", regularity, regular, 0, "A"
                        ).Id);
                    insertPanelFunctions.AddFunction("InsertInA");
                    insertPanelFunctions.AddFunction(new InsertEffectDspDeallocatedStatusFunction(
                        "InsertEffectDSPDeallocated.A", regularity, regular, 0, "A"
                        ).Id);
                    insertPanelFunctions.AddFunction("SelectFunctionPanelInput.Routes", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);

                    // The three SelectRouting entries are bound to AssignerRegularity.Master index
                    // 0 and differ only in their last argument: 1, 2 and 3.
                    insertPanelFunctions.AddFunction("SelectRouting", AssignerRegularity.Master, 0, 1, AssignerFunctionLocation.ScreenSelector);
                    insertPanelFunctions.AddFunction("SelectRouting", AssignerRegularity.Master, 0, 2, AssignerFunctionLocation.ScreenSelector);
                    insertPanelFunctions.AddFunction("SelectRouting", AssignerRegularity.Master, 0, 3, AssignerFunctionLocation.ScreenSelector);

                    // The next entries come from members of this class: one id from
                    // variableCollection, then one entry per id in
                    // logDisposed.RoutingPointSelectionFunctionIds.
                    insertPanelFunctions.AddFunction(variableCollection.Id);

                    // This loop adds one entry per id, so the panel's length from here on follows
                    // that collection's size rather than a fixed count.
                    foreach (var networkFunctionId in logDisposed.RoutingPointSelectionFunctionIds)
                    {
                        insertPanelFunctions.AddFunction(networkFunctionId);
                    }

                    // ScrollRoutes is added only for audio paths; other paths get a filler in this
                    // last slot.
                    if (PathRegularityConfig.IsAudioPath(regularity))
                    {
                        insertPanelFunctions.AddFunction("ScrollRoutes", functionLocation: AssignerFunctionLocation.ScreenSelector);
                    }

                    else
                    {
                        insertPanelFunctions.AddFunction(NoFunctionId);
                    }
                }
                else
                {
                    // Without a single insert the panel gets 15 fillers.
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                    insertPanelFunctions.AddFunction(NoFunctionId);
                }
                # endregion

                # region Delay Panel
                // The delay panel has four entries: the selector, DelayIn, and Delay twice.
                // Without delay, a four-entry blank group takes its place.
                if (PathRegularityConfig.HasDelay(regularity))
                {
                    var delayPanelFunctions = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.DelayPanel"));
                    lowerPanelGroup.AddFunctionGroup(delayPanelFunctions);

                    delayPanelFunctions.AddFunction("SelectDelay", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                    delayPanelFunctions.AddFunction("DelayIn");
                    delayPanelFunctions.AddFunction("Delay");
                    delayPanelFunctions.AddFunction("Delay");
                }
                else
                {
                    lowerPanelGroup.AddFunctionGroup(GetNoFunctionGroup(4));
                }

                // These flags, together with the ones read earlier, drive the input section.
                // blankInputDisplayFunction is a display of dashes used where a gain, trim or
                // format value does not apply.
                var hasRoutableABInputs = PathRegularityConfig.HasRoutableABInputs(regularity);
                var hasAflPfl = PathRegularityConfig.HasAflPfl(regularity);

                var isMasterRegularity = AssignerRegularityHelper.IsMasterRegularity(regularity);
                var blankInputDisplayFunction = CommonFunctionStore.GetDisplayFunctionId("--------");
                # endregion

                # region Input Panel

                // The input section always holds 13 entries: three gain slots, trim, format, pad,
                // mute, phantom power, pre-trim solo, polarity, mode, and the two A/B route-name
                // slots.
                var inputSectionInputFunctions = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.InputSection.Input"));
                lowerPanelGroup.AddFunctionGroup(inputSectionInputFunctions);

                // Without standard input the three gain slots show the dashed display rather than
                // NoFunctionId. The trim and format slots below fall back the same way.
                if (hasStandardInput)
                {
                    inputSectionInputFunctions.AddFunction("Gain");
                    inputSectionInputFunctions.AddFunction("MicGain");
                    inputSectionInputFunctions.AddFunction("LineGain");
                }
                else
                {
                    inputSectionInputFunctions.AddFunction(blankInputDisplayFunction);
                    inputSectionInputFunctions.AddFunction(blankInputDisplayFunction);
                    inputSectionInputFunctions.AddFunction(blankInputDisplayFunction);
                }
                if (hasSingleTrim)
                {
                    inputSectionInputFunctions.AddFunction("Trim");
                }
                else
                    inputSectionInputFunctions.AddFunction(blankInputDisplayFunction);
                // Format appears only for regularities that AssignerRegularityHelper reports as
                // master regularities.
                if (isMasterRegularity)
                {
                    inputSectionInputFunctions.AddFunction("Format");
                }
                else
                    inputSectionInputFunctions.AddFunction(blankInputDisplayFunction);
                // Pad, mute and phantom power each follow hasStandardInput and fall back to plain
                // fillers, not the dashed display.
                if (hasStandardInput)
                {
                    inputSectionInputFunctions.AddFunction("Pad");
                }
                else
                    inputSectionInputFunctions.AddFunction(NoFunctionId);
                if (hasStandardInput)
                {
                    inputSectionInputFunctions.AddFunction("Mute");
                }
                else
                    inputSectionInputFunctions.AddFunction(NoFunctionId);
                if (hasStandardInput)
                {
                    inputSectionInputFunctions.AddFunction("PhantomPower");
                }
                else
                    inputSectionInputFunctions.AddFunction(NoFunctionId);
                // Pre-trim solo needs both AFL/PFL and a single trim; if either is missing the
                // slot gets a filler.
                if (hasAflPfl && hasSingleTrim)
                {
                    inputSectionInputFunctions.AddFunction("MomentaryPreTrimSolo");
                }
                else
                    inputSectionInputFunctions.AddFunction(NoFunctionId);
                if (hasPolarityInvert)
                {
                    inputSectionInputFunctions.AddFunction("InputPolarity");
                }
                else
                    inputSectionInputFunctions.AddFunction(NoFunctionId);
                // Mode falls back to a switched-off LED rather than NoFunctionId.
                if (hasStandardInput)
                {
                    inputSectionInputFunctions.AddFunction("Mode");
                }
                else
                    inputSectionInputFunctions.AddFunction(LedOffId);
                
                // Input A and B route names come as a pair, or as two fillers.
                if (hasRoutableABInputs)
                {
                    inputSectionInputFunctions.AddFunction("Input A Route Names");
                    inputSectionInputFunctions.AddFunction("Input B Route Names");
                }
                else
                {
                    inputSectionInputFunctions.AddFunction(NoFunctionId);
                    inputSectionInputFunctions.AddFunction(NoFunctionId);
                }
                #endregion
                #endregion

                #region Output Context
                // Output context is a one-entry group or a one-entry blank group, so the root's
                // child list has the same length either way.
                if (PathRegularityConfig.HasRoutableOutput(regularity))
                {
                    var outputContextFunctions = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.OutputContext"));
                    regularFunctions.AddFunctionGroup(outputContextFunctions);
                    outputContextFunctions.AddFunction("Output Route Names");
                }
                else
                    regularFunctions.AddFunctionGroup(GetNoFunctionGroup(1));
                #endregion

                #region Info Panel
                // The info panel has four entries: label, eyeconix and colour on every path, then
                // DSP deallocated or a filler.
                var infoPanelFunctions = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.InfoPanel"));
                regularFunctions.AddFunctionGroup(infoPanelFunctions);

                infoPanelFunctions.AddFunction("PathLabel", functionLocation: AssignerFunctionLocation.ScreenContext);
                infoPanelFunctions.AddFunction("PathEyeconix", functionLocation: AssignerFunctionLocation.ScreenContext);
                infoPanelFunctions.AddFunction("PathColour", functionLocation: AssignerFunctionLocation.ScreenContext);

                if (PathRegularityConfig.HasDspInterop(regularity))
                {
                    infoPanelFunctions.AddFunction("DSPDeallocated", functionLocation: AssignerFunctionLocation.ScreenContext);
                }
                else
                    infoPanelFunctions.AddFunction(NoFunctionId);

                // The path events group holds only the SelectPathEvents selector. Without path
                // event control, a one-entry blank group takes its place.
                if (PathRegularityConfig.HasPathEventControl(regularity))
                {
                    var pathEventsPanelFunctionGroup = new FunctionGroup(stripRegularity.ToFunctionGroupId("StripFunctions.PathEventsPanel"));
                    regularFunctions.AddFunctionGroup(pathEventsPanelFunctionGroup);
                    pathEventsPanelFunctionGroup.AddFunction("SelectPathEvents", AssignerRegularity.Screen, 0, 0, AssignerFunctionLocation.ScreenSelector);
                }
                else
                    regularFunctions.AddFunctionGroup(GetNoFunctionGroup(1));

                // The last child of the root is attached by name rather than as a group object,
                // after the info and path events groups.
                regularFunctions.AddFunctionGroup("StripFPFunctions.Path");
                #endregion
            }
        }
    }
}
