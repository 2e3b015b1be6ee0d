/*
 * Builds two matching layouts for a dynamic EQ effect, with the band count taken from
 * GetDynamicEQNumBands(rackType). SplitPage builds a control group of named controls, and
 * CopyPackage builds an effect function group of assigner functions. Both start with an
 * eight-entry header. Each band then adds 31 entries in the same order of kinds: a band-selection
 * entry, fourteen graph, type, trigger, reset and listen entries, and eight value/selection pairs.
 * SplitPage also nests a paged area of eight three-control slots. CopyPackage fills view groups
 * with function triplets: eight triplets per band in the band view, and two per band, padded up to
 * eight, in the threshold, gain-range and gain views.
 */
namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.AssignerGroups;
    using PRIRORA.GraphicsAssignerLib;
    using PRIRORA.NetworkTypes;

    public partial class EffectsGroups : GroupBuilder
    {

        /// <summary>
        /// Every control name is controlPrefix plus a fixed suffix, so a prefix of "Fx1" yields
        /// names such as "Fx1.ScSolo". The eight header controls and the 31 controls per band
        /// match, in count, the entries CopyPackage adds for the same rackType.
        /// </summary>
        private ControlGroup SplitPage(string groupName, string controlPrefix
            , EffectsRackType rackType, AssignerControlLocation location)
        {
            // A band count of 0 or less skips the per-band loop entirely, leaving only the header
            // controls and the paged area.
            int NumBands = GetDynamicEQNumBands(rackType);
            ControlGroup splitPage = new ControlGroup(
                GetControlGroupId(groupName, 0), location);

            // These eight header controls are the first added to the group; their count equals
            // CopyPackage's eight header entries, which include its four page selectors or their
            // placeholders.
            splitPage
                .AddControl(controlPrefix + ".ScSolo")
                .AddControl(controlPrefix + ".UseExternalKey")
                .AddControl(controlPrefix + ".ScListenPreEQ")
                .AddControl(controlPrefix + ".ScListenCycle")
                .AddControl(controlPrefix + ".SelectBandPage")
                .AddControl(controlPrefix + ".SelectThresholdPage")
                .AddControl(controlPrefix + ".SelectRangePage")
                .AddControl(controlPrefix + ".SelectGainPage");

            // Control Groups for individual bands
            ControlGroup splitPageWhole = splitPage;
            // Holds the group returned when a band's IsSelected control is added; the rest of that
            // band's controls are chained onto this returned group.
            ControlGroup subGroupBand;
            // Bands are numbered from 1. Per-band names embed the number directly, while shared
            // graph controls take index bandNum - 1, so band 3 gets ".Band3.Freq" and graph index
            // 2.
            for (int bandNum = 1; bandNum <= NumBands; bandNum++)
            {
                subGroupBand = splitPageWhole.AddControl(controlPrefix + ".Band" + bandNum + ".IsSelected");
                // The five graph controls share one name across all bands and differ only by their
                // zero-based index. Together with IsSelected the band has fifteen controls here,
                // matching the fifteen leading per-band entries CopyPackage adds.
                subGroupBand
                    .AddControl(controlPrefix + ".BelowThresh.BandGraph", index: bandNum - 1)
                    .AddControl(controlPrefix + ".AboveThresh.BandGraph", index: bandNum - 1)
                    .AddControl(controlPrefix + ".StaticGain.BandGraph", index: bandNum - 1)
                    .AddControl(controlPrefix + ".MaxDynamicGain.BandGraph", index: bandNum - 1)
                    .AddControl(controlPrefix + ".MeteredGraph", index: bandNum - 1)
                    .AddControl(controlPrefix + ".Band" + bandNum + ".TypeBell")
                    .AddControl(controlPrefix + ".Band" + bandNum + ".TypeLowShelf")
                    .AddControl(controlPrefix + ".Band" + bandNum + ".TypeHighShelf")
                    .AddControl(controlPrefix + ".Band" + bandNum + ".TriggerMode")
                    .AddControl(controlPrefix + ".Band" + bandNum + ".TriggerBelow")
                    .AddControl(controlPrefix + ".Band" + bandNum + ".TriggerAbove")
                    .AddControl(controlPrefix + ".Band" + bandNum + ".TriggerAuto")
                    .AddControl(controlPrefix + ".Band" + bandNum + ".Reset")
                    .AddControl(controlPrefix + ".Band" + bandNum + ".ScListen");
                // Each parameter adds its value control followed by its Select control, e.g.
                // ".Band2.Q" then ".Band2.SelectQ", giving sixteen controls per band after the
                // fifteen above.
                foreach (string control in new string[] { "Freq", "Q", "StaticGain", "GainRange", "Threshold", "Ratio", "Attack", "Release" })
                {
                    subGroupBand
                        .AddControl(controlPrefix + ".Band" + bandNum + "." + control)
                        .AddControl(controlPrefix + ".Band" + bandNum + ".Select" + control);
                }
            }

            // Control groups for Paged Control
            ControlGroup PagedControlSubGroup1 = new ControlGroup(
                GetControlGroupId(groupName + ".Paged.Level1", 0), location);
            ControlGroup PagedControlSubGroup2 = new ControlGroup(
                GetControlGroupId(groupName + ".Paged.Level2", 0), location);

            // Level2 is nested into Level1 and the result added to splitPage before the loop below
            // adds any controls to Level2.
            splitPage.AddControlGroup(PagedControlSubGroup1.AddControlGroup(PagedControlSubGroup2));

            // The paged area always has eight slots, independent of the band count. Each slot
            // holds three controls, the same size as the function triplets CopyPackage writes into
            // its view groups, and eight is the padding limit used there.
            for (int ctrlNum = 0; ctrlNum < 8; ctrlNum++)
            {
                PagedControlSubGroup2
                    .AddControl(controlPrefix + ".PagedCtrl" + ctrlNum)
                    .AddControl(controlPrefix + ".SelectPagedCtrl" + ctrlNum)
                    .AddControl(controlPrefix + ".PagedCtrlValueStr" + ctrlNum);
            }

            return splitPage;
        }

        /// <summary>
        /// Function group ids come from specifier.ToFunctionGroupId with names beginning "Fx" plus
        /// the effect name returned by GetDynamicEQTypeName for rackType.
        /// </summary>
        private FunctionGroup CopyPackage(FunctionGroupSpecifier specifier
            , EffectsRackType rackType)
        {
            // effectName is filled in on the following lines, before evtArgs is handed to each
            // ParamSelectionScope when the dictionary is built.
            var evtArgs = new EffectParamsScope()
            {
                protoMeterGroupSpec = specifier,
                rackType = rackType
            };
            int NumBands = GetDynamicEQNumBands(evtArgs.rackType);
            evtArgs.effectName = GetDynamicEQTypeName(evtArgs.rackType);
            // Besides its id, the top-level group receives rackType and the effect name with
            // ".Visible" appended; the nested view groups below pass null in that position.
            FunctionGroup dynamicEqGroup = new EffectFunctionGroup(
                        evtArgs.protoMeterGroupSpec.ToFunctionGroupId("Fx" + evtArgs.effectName)
                        , evtArgs.rackType
                        , evtArgs.effectName + ".Visible");

            // Header begins with three always-on primary functions, each with 0 in both numeric
            // arguments, then a NoFunctionId placeholder, filling four of the eight header slots.
            dynamicEqGroup
                .AddFunction(
                    evtArgs.effectName + "ScSolo", 
                    AssignerRegularity.AlwaysOn, 0, 0, AssignerFunctionLocation.Primary)
                .AddFunction(
                    evtArgs.effectName + "UseExternalKey", 
                    AssignerRegularity.AlwaysOn, 0, 0, AssignerFunctionLocation.Primary)
                .AddFunction(
                    evtArgs.effectName + "ScListen", 
                    AssignerRegularity.AlwaysOn, 0, 0, AssignerFunctionLocation.Primary)
                .AddFunction(GroupBuilder.NoFunctionId);

            // With more than one band, the four page selectors are backup functions with null
            // regularity and numbers. Otherwise four NoFunctionId entries take their place, so the
            // header is eight entries either way and per-band entries start at the same position.
            if (NumBands > 1)
            {
                // Switch Pages
                dynamicEqGroup
                    .AddFunction(
                        "Select" + evtArgs.effectName + "BandPage"
                        , null, null, null, AssignerFunctionLocation.Backup) 
                    .AddFunction(
                        "Select" + evtArgs.effectName + "ThresholdPage"
                        , null, null, null, AssignerFunctionLocation.Backup)
                    .AddFunction(
                        "Select" + evtArgs.effectName + "RangePage"
                        , null, null, null, AssignerFunctionLocation.Backup)
                    .AddFunction(
                        "Select" + evtArgs.effectName + "GainPage"
                        , null, null, null, AssignerFunctionLocation.Backup);
            }
            else
            {
                dynamicEqGroup.AddFunction(GroupBuilder.NoFunctionId)
                    .AddFunction(GroupBuilder.NoFunctionId)
                    .AddFunction(GroupBuilder.NoFunctionId)
                    .AddFunction(GroupBuilder.NoFunctionId);
            }

            // Build Local dictionary for each control (between base function and actual controls)
            Dictionary<string, FunctionId[]> builderDictionary = new Dictionary<string, FunctionId[]>();
            // For each of the eight parameters, SelectParam on a ParamSelectionScope named after
            // that parameter yields one id per band; array index bandNum - 1 holds band bandNum.
            // With NumBands = 4 each array has four ids for bands 1 to 4; with 0 the arrays are
            // empty, and a negative count makes Enumerable.Range throw
            // ArgumentOutOfRangeException. The eight keys are distinct, so Dictionary.Add does not
            // throw here.
            foreach (string ctrl in new string[] {
                "Freq", "Q", "StaticGain", "Gain"
                , "Threshold", "Ratio", "Attack", "Release"})
            {
                var dictEvtArgs = new ParamSelectionScope()
                {
                    _locals = evtArgs,
                    effectName = ctrl
                };

                // Arrays are allocated per-control based on the amount of bands
                builderDictionary.Add(
                    dictEvtArgs.effectName
                    , Enumerable.Range(start: 1, count: NumBands)
                        .Select(dictEvtArgs.SelectParam)
                        .ToArray()
                );
            }

            // Each band adds one selection entry, fourteen primary functions and sixteen parameter
            // entries, 31 in all, matching SplitPage's 31 controls per band. In these entries the
            // fourth argument carries the 1-based band number where the header used 0.
            for (int bandNum = 1; bandNum <= NumBands; bandNum++)
            {
                // A single band gets LedOnId in its selection slot instead of a Select...Band1
                // backup function, in line with the placeholder page entries the header received
                // for one band.
                if (NumBands == 1)
                {
                    dynamicEqGroup.AddFunction(GroupBuilder.LedOnId);
                }
                else
                {
                    // Since this is only built with the paged control in mind, select on same function group as paged
                    dynamicEqGroup.AddFunction("Select" + evtArgs.effectName + "Band" + bandNum
                            , null, null, null, AssignerFunctionLocation.Backup);
                }

                // These fourteen functions follow the order of SplitPage's graph, type, trigger,
                // reset and listen controls; BiqCoeffsMeter sits at the position of the
                // MeteredGraph control.
                dynamicEqGroup.AddFunction(
                    evtArgs.effectName + "BelowThreshGraph"
                    , AssignerRegularity.AlwaysOn
                    , 0
                    , bandNum
                    , AssignerFunctionLocation.Primary)
                    .AddFunction(evtArgs.effectName + "AboveThreshGraph"
                         , AssignerRegularity.AlwaysOn
                         , 0
                         , bandNum
                         , AssignerFunctionLocation.Primary)
                    .AddFunction(evtArgs.effectName + "StaticGainGraph"
                         , AssignerRegularity.AlwaysOn
                         , 0
                         , bandNum
                         , AssignerFunctionLocation.Primary)
                    .AddFunction(evtArgs.effectName + "MaxDynamicGainGraph"
                         , AssignerRegularity.AlwaysOn
                         , 0
                         , bandNum
                         , AssignerFunctionLocation.Primary)
                    .AddFunction(evtArgs.effectName + "BiqCoeffsMeter"
                         , AssignerRegularity.AlwaysOn
                         , 0
                         , bandNum
                         , AssignerFunctionLocation.Primary)
                    .AddFunction(evtArgs.effectName + "TypeBell"
                         , AssignerRegularity.AlwaysOn
                         , 0
                         , bandNum
                         , AssignerFunctionLocation.Primary)
                    .AddFunction(evtArgs.effectName + "TypeLShelf"
                         , AssignerRegularity.AlwaysOn
                         , 0
                         , bandNum
                         , AssignerFunctionLocation.Primary)
                    .AddFunction(evtArgs.effectName + "TypeHShelf"
                         , AssignerRegularity.AlwaysOn
                         , 0
                         , bandNum
                         , AssignerFunctionLocation.Primary)
                    .AddFunction(evtArgs.effectName + "TriggerMode"
                         , AssignerRegularity.AlwaysOn
                         , 0
                         , bandNum
                         , AssignerFunctionLocation.Primary)
                    .AddFunction(evtArgs.effectName + "TriggerMode.Below"
                         , AssignerRegularity.AlwaysOn
                         , 0
                         , bandNum
                         , AssignerFunctionLocation.Primary)
                    .AddFunction(evtArgs.effectName + "TriggerMode.Above"
                         , AssignerRegularity.AlwaysOn
                         , 0
                         , bandNum
                         , AssignerFunctionLocation.Primary)
                    .AddFunction(evtArgs.effectName + "TriggerMode.Auto"
                         , AssignerRegularity.AlwaysOn
                         , 0
                         , bandNum
                         , AssignerFunctionLocation.Primary)
                    .AddFunction(evtArgs.effectName + "ResetBand"
                         , AssignerRegularity.AlwaysOn
                         , 0
                         , bandNum
                         , AssignerFunctionLocation.Primary)
                    .AddFunction(evtArgs.effectName + "ScListen"
                         , AssignerRegularity.AlwaysOn
                         , 0
                         , bandNum
                         , AssignerFunctionLocation.Primary);

                // Wire up actual controls to dictionary
                foreach (string propertyFunction in new string[] {
                    "Freq", "Q", "StaticGain", "Gain"
                    , "Threshold", "Ratio", "Attack", "Release" })
                {
                    // Each parameter contributes its primary function followed by that band's id
                    // from builderDictionary, in the same value-then-Select order as SplitPage's
                    // parameter pairs.
                    dynamicEqGroup
                        .AddFunction(
                            evtArgs.effectName + propertyFunction
                            , AssignerRegularity.AlwaysOn
                            , 0
                            , bandNum
                            , AssignerFunctionLocation.Primary)
                        .AddFunction(builderDictionary[propertyFunction][bandNum - 1]);
                }
            }

            // Create Band View Tree
            FunctionGroup bandViewTree = new FunctionGroup(
                evtArgs.protoMeterGroupSpec.ToFunctionGroupId("Fx" + evtArgs.effectName + ".BandView")
            );

            // Each band-view group receives eight triplets, one per parameter: primary function,
            // dictionary id, primary function again. That is 24 entries, one triplet for each of
            // the eight three-control paged slots.
            for (int bandNum = 1; bandNum <= NumBands; bandNum++)
            {
                FunctionGroup bandViewTreeBand = new EffectFunctionGroup(
                    evtArgs.protoMeterGroupSpec.ToFunctionGroupId("Fx" + evtArgs.effectName + ".BandView." + bandNum)
                    , evtArgs.rackType
                    , null);

                // Origin should be Band - Selection tree is reactionary
                if (bandNum == 1)
                {
                    // Only band 1's group is attached to bandViewTree, and it goes under the key
                    // "Band".
                    bandViewTree.AddFunctionGroup(bandViewTreeBand, "Band");
                }

                // Wire up actual controls to dictionary
                foreach (string propertyFunction in new string[] {
                    "Freq", "Q", "StaticGain", "Gain"
                    , "Threshold", "Ratio", "Attack", "Release" })
                {
                    // Apply all potential backup functions for each property of the band
                    bandViewTreeBand.AddFunction(
                        evtArgs.effectName + propertyFunction
                        , AssignerRegularity.AlwaysOn
                        , 0
                        , bandNum
                        , AssignerFunctionLocation.Primary)
                        .AddFunction(builderDictionary[propertyFunction][bandNum - 1])
                        .AddFunction(
                            evtArgs.effectName + propertyFunction
                            , AssignerRegularity.AlwaysOn
                            , 0
                            , bandNum
                            , AssignerFunctionLocation.Primary);
                }
            }

            // Setup split bands view tree for Threshold
            EffectFunctionGroup threshViewBand = new EffectFunctionGroup(
                evtArgs.protoMeterGroupSpec.ToFunctionGroupId("Fx" + evtArgs.effectName + ".ThreshView.Fns")
                , evtArgs.rackType
                , null);

            // The ThreshView parent receives threshViewBand with a null key; threshViewBand itself
            // is filled afterwards through its local variable.
            new FunctionGroup(
                evtArgs.protoMeterGroupSpec.ToFunctionGroupId("Fx" + evtArgs.effectName + ".ThreshView")
                ).AddFunctionGroup(threshViewBand
                , null);
            // Adds two triplets per band, Freq then Threshold, in band order; with two bands that
            // is four triplets, band 1's pair followed by band 2's.
            for (int bandNum = 1; bandNum <= NumBands; bandNum++)
            {
                // Wire up actual controls to dictionary
                foreach (string propertyFunction in new string[] { "Freq", "Threshold" })
                {
                    // Apply all potential backup functions for each property of the band
                    threshViewBand.AddFunction(
                        evtArgs.effectName + propertyFunction
                        , AssignerRegularity.AlwaysOn
                        , 0
                        , bandNum
                        , AssignerFunctionLocation.Primary)
                        .AddFunction(builderDictionary[propertyFunction][bandNum - 1])
                        .AddFunction(
                            evtArgs.effectName + propertyFunction
                            , AssignerRegularity.AlwaysOn
                            , 0
                            , bandNum
                            , AssignerFunctionLocation.Primary);
                }
            }

            // Setup split bands view tree for Gain Range
            EffectFunctionGroup gainRangeViewBand = new EffectFunctionGroup(
                evtArgs.protoMeterGroupSpec.ToFunctionGroupId("Fx" + evtArgs.effectName + ".GainRangeView.Fns")
                , evtArgs.rackType
                , null);

            new FunctionGroup(
                evtArgs.protoMeterGroupSpec.ToFunctionGroupId("Fx" + evtArgs.effectName + ".GainRangeView")
                ).AddFunctionGroup(gainRangeViewBand
                , null);
            // Uses the same triplet layout as the threshold view, pairing Freq with the parameter
            // keyed "Gain" in builderDictionary.
            for (int bandNum = 1; bandNum <= NumBands; bandNum++)
            {
                // Wire up actual controls to dictionary
                foreach (string propertyFunction in new string[] { "Freq", "Gain" })
                {
                    // Apply all potential backup functions for each property of the band
                    gainRangeViewBand.AddFunction(
                        evtArgs.effectName + propertyFunction
                        , AssignerRegularity.AlwaysOn
                        , 0
                        , bandNum
                        , AssignerFunctionLocation.Primary)
                        .AddFunction(builderDictionary[propertyFunction][bandNum - 1])
                        .AddFunction(
                            evtArgs.effectName + propertyFunction
                            , AssignerRegularity.AlwaysOn
                            , 0
                            , bandNum
                            , AssignerFunctionLocation.Primary);
                }
            }

            // Setup split bands view tree for Gain
            EffectFunctionGroup gainViewBand = new EffectFunctionGroup(
                evtArgs.protoMeterGroupSpec.ToFunctionGroupId("Fx" + evtArgs.effectName + ".GainView.Fns")
                , evtArgs.rackType
                , null);

            new FunctionGroup(
                evtArgs.protoMeterGroupSpec.ToFunctionGroupId("Fx" + evtArgs.effectName + ".GainView")
                ).AddFunctionGroup(gainViewBand
                , null);
            // Uses the same triplet layout again, pairing Freq with StaticGain for each band.
            for (int bandNum = 1; bandNum <= NumBands; bandNum++)
            {
                // Wire up actual controls to dictionary
                foreach (string propertyFunction in new string[] { "Freq", "StaticGain" })
                {
                    // Apply all potential backup functions for each property of the band
                    gainViewBand.AddFunction(
                        evtArgs.effectName + propertyFunction
                        , AssignerRegularity.AlwaysOn
                        , 0
                        , bandNum
                        , AssignerFunctionLocation.Primary)
                        .AddFunction(builderDictionary[propertyFunction][bandNum - 1])
                        .AddFunction(
                            evtArgs.effectName + propertyFunction
                            , AssignerRegularity.AlwaysOn
                            , 0
                            , bandNum
                            , AssignerFunctionLocation.Primary);
                }
            }

            // Pads each of the three split views with NoFunctionId triplets so they reach eight
            // triplets. With NumBands = 3 the views hold six triplets, the loop runs for 7 and 8,
            // and each ends with eight. With four or more bands the loop starts above 8 and adds
            // nothing, so five bands leave ten triplets.
            for (int paginateCtrlNum = (NumBands * 2) + 1; paginateCtrlNum <= 8; paginateCtrlNum++)
            {
                threshViewBand.AddFunction(GroupBuilder.NoFunctionId)
                    .AddFunction(GroupBuilder.NoFunctionId)
                    .AddFunction(GroupBuilder.NoFunctionId);

                gainRangeViewBand.AddFunction(GroupBuilder.NoFunctionId)
                    .AddFunction(GroupBuilder.NoFunctionId)
                    .AddFunction(GroupBuilder.NoFunctionId);

                gainViewBand.AddFunction(GroupBuilder.NoFunctionId)
                    .AddFunction(GroupBuilder.NoFunctionId)
                    .AddFunction(GroupBuilder.NoFunctionId);
            }
            // bandViewTree is attached after every header and per-band entry, under the key
            // "PageType".
            dynamicEqGroup.AddFunctionGroup(
                bandViewTree
                , "PageType");

            return dynamicEqGroup;
        }
    }
}
