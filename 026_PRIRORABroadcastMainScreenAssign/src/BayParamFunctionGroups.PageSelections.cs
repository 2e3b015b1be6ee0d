/*
 * Builds the selection tree for the bay parameter pages: the fader page, four EQ bands, every
 * dynamics section, the panner, the input page and gain/pan pages for three bus kinds. Each
 * RadioGroupSelectionFunctions takes a group name, a specifier array and a list of
 * FunctionDetails. The third string of a detail often equals the name of a group built further
 * down, which links pages to sub-pages and sub-pages to items. AndSwitchFunction gathers several
 * NetworkFunctionId values under one new name. No created object is stored, so the constructors do
 * all the work, and the method reads fields such as currentName, pathHeader and currentCaption as
 * they are when it runs.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UIConfig;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class BayParamFunctionGroups : GroupBuilder
    {
        /// <summary>
        /// Builds the groups in a fixed order: fader, EQ, dynamics, panner, input, buses. Every
        /// group and switch uses the bay fader page regularity with 0, 0. The ids that
        /// AndSwitchFunction lists are plain strings that have to equal the first string of a
        /// FunctionDetails given to an earlier radio group. Nothing checks that they match, so
        /// renaming an id on one side needs the same rename on the other.
        /// </summary>
        void ReduceControl()
        {
            {
                // The extra braces confine functionDetails and the loop variable to the top fader
                // page, which is the only group here whose detail count depends on AllRegulars.
                // Weight comes first, then one depth entry per regular position.
                List<RadioGroupSelectionFunctions.FunctionDetails> functionDetails = new List<RadioGroupSelectionFunctions.FunctionDetails>
				{
					new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderWeightSubPage", currentName, "BayParamSubPage.Fader.Weight")
				};
                // If AllRegulars yields 1 and 2, this adds SelectBayParamFaderDepthSubPage1 →
                // BayParamSubPage.Fader.Depth1 and SelectBayParamFaderDepthSubPage2 →
                // BayParamSubPage.Fader.Depth2, so the page ends up with three choices. The same
                // positions are used again below to build the matching depth sub-pages.
                foreach (int regPos in AssignerRegularityHelper.AllRegulars(AssignerRegularity.AssignerRegularity_BayFaderSubPageRegularity))
                    functionDetails.Add(new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderDepthSubPage" + regPos, currentName, "BayParamSubPage.Fader.Depth" + regPos));
                // This is the top fader page. Its detail targets (BayParamSubPage.Fader.Weight and
                // .DepthN) are the names of the groups built next, and that shared text is what
                // ties each choice to its sub-page. It uses currentCaption and parentMessage,
                // whereas the sub-pages use pathHeader.
                new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, "BayParamPage.Fader", currentCaption, parentMessage, functionDetails.ToArray());
            }

            // Sub-page reached from the Weight choice above: ten fader items on the main position,
            // each item id mapped to a BayParamItem.Fader name. Its last entry,
            // SelectBayParamFaderWeight, is left out of the per-item switches below and is
            // collected into the auto-mix switch instead.
            new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, "BayParamSubPage.Fader.Weight", pathHeader, parentMessage, new RadioGroupSelectionFunctions.FunctionDetails[]
			{
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderGain", currentName, "BayParamItem.Fader.Gain"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFader2Gain", currentName, "BayParamItem.Fader.Gain2"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVDelayTime", currentName, "BayParamItem.Fader.AFVDelayTime"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVRiseTime", currentName, "BayParamItem.Fader.AFVRiseTime"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVOnTime", currentName, "BayParamItem.Fader.AFVOnTime"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVHoldTime", currentName, "BayParamItem.Fader.AFVHoldTime"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVFallTime", currentName, "BayParamItem.Fader.AFVFallTime"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVOnLevel", currentName, "BayParamItem.Fader.AFVOnLevel"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVOffLevel", currentName, "BayParamItem.Fader.AFVOffLevel"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderWeight", currentName, "BayParamItem.Fader.Weight")
			});

            // One depth sub-page per regular position, with the same ten items as the weight page.
            // Every id and target gets the position appended, for example
            // SelectBayParamFaderGainGroup2 → BayParamItem.Fader.Gain.Group2. The tenth item is
            // DepthGroupN rather than Weight. The loop has no braces, so only this single
            // constructor call repeats.
            foreach (int regPos in AssignerRegularityHelper.AllRegulars(AssignerRegularity.AssignerRegularity_BayFaderSubPageRegularity))
            new RadioGroupSelectionFunctions(
                    AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0,
                    "BayParamSubPage.Fader.Depth" + regPos, pathHeader,
                    parentMessage,
                    new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderGainGroup" + regPos, currentName, "BayParamItem.Fader.Gain.Group" + regPos),
                    new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFader2GainGroup" + regPos, currentName, "BayParamItem.Fader.Gain2.Group" + regPos),
                    new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVDelayTimeGroup" + regPos, currentName, "BayParamItem.Fader.AFVDelayTime.Group" + regPos),
                    new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVRiseTimeGroup" + regPos, currentName, "BayParamItem.Fader.AFVRiseTime.Group" + regPos),
                    new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVOnTimeGroup" + regPos, currentName, "BayParamItem.Fader.AFVOnTime.Group" + regPos),
                    new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVHoldTimeGroup" + regPos, currentName, "BayParamItem.Fader.AFVHoldTime.Group" + regPos),
                    new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVFallTimeGroup" + regPos, currentName, "BayParamItem.Fader.AFVFallTime.Group" + regPos),
                    new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVOnLevelGroup" + regPos, currentName, "BayParamItem.Fader.AFVOnLevel.Group" + regPos),
                    new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderAFVOffLevelGroup" + regPos, currentName, "BayParamItem.Fader.AFVOffLevel.Group" + regPos),
                    new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderDepthGroup" + regPos, currentName, "BayParamItem.Fader.Depth.Group" + regPos)
                );

            // These nine names are the items that the weight page and every depth page share, so
            // each one gets a switch that spans all positions. Weight and DepthGroupN differ
            // between the pages, so they are left out here and handled by the auto-mix switch
            // below.
            foreach (var page in new string[] { "FaderGain", "Fader2Gain", "FaderAFVDelayTime", "FaderAFVRiseTime", "FaderAFVOnTime", "FaderAFVHoldTime", "FaderAFVFallTime", "FaderAFVOnLevel", "FaderAFVOffLevel" })
            {
                // A fresh FaderParamSelectSwitch is made for each name, and its captionSet holds
                // that name. The DeleteImage selector on the next line reads it, so it must be set
                // before the query is enumerated.
                FaderParamSelectSwitch assistantTree = new FaderParamSelectSwitch();
                assistantTree.captionSet = page;
                // The first id is the item on the main page, for example SelectBayParamFaderGain.
                // DeleteImage then maps each regular position to one more id, which gives one id
                // for the main page plus one per position. Concat needs DeleteImage to yield
                // NetworkFunctionId values.
                var widgetIds = new[] { new NetworkFunctionId("SelectBayParam" + assistantTree.captionSet, AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0) }
                .Concat(AssignerRegularityHelper.AllRegulars(AssignerRegularity.AssignerRegularity_BayFaderSubPageRegularity).Select(assistantTree.DeleteImage));
                // ToArray runs the lazy query here, while assistantTree still holds this
                // iteration's captionSet. The switch name is SelectAllBayParam plus that name, for
                // example SelectAllBayParamFaderGain.
                new AndSwitchFunction("SelectAllBayParam" + assistantTree.captionSet, AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, currentName, widgetIds.ToArray());
            }

            // Collects the one item that differs per page: Weight on the main page and DepthGroupN
            // on each depth page. The id strings must equal the first strings of the details built
            // above.
            List<NetworkFunctionId> FaderAutomixNames = new List<NetworkFunctionId>();
            FaderAutomixNames.Add(new NetworkFunctionId("SelectBayParamFaderWeight", AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0));
            foreach (int regPos in AssignerRegularityHelper.AllRegulars(AssignerRegularity.AssignerRegularity_BayFaderSubPageRegularity))
                FaderAutomixNames.Add(new NetworkFunctionId("SelectBayParamFaderDepthGroup" + regPos, AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0));

            // With positions 1 and 2 this switch combines three ids: SelectBayParamFaderWeight,
            // SelectBayParamFaderDepthGroup1 and SelectBayParamFaderDepthGroup2.
            new AndSwitchFunction("SelectAllBayParamFaderAutoMix", AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, currentName, FaderAutomixNames.ToArray());

            // The bound 4 is written out here and also in the three all-band switches after the
            // loop, which list Band1 to Band4 by hand. Changing the band count means changing both
            // places.
            for (int band = 1; band <= 4; ++band)
            {
                // For band 2 this makes page BayParamPage.EQ.Band2 with three choices, for example
                // SelectBayParamEqBand2FreqSubPage → BayParamSubPage.EQ.Band2.Freq. These pages
                // pass firstContainer as their specifier array.
                new RadioGroupSelectionFunctions(
                    AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0,
                    "BayParamPage.EQ.Band" + band, currentCaption,
                    firstContainer,
                    new RadioGroupSelectionFunctions.FunctionDetails[]
				    {
						new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamEqBand" + band + "FreqSubPage",   currentName, "BayParamSubPage.EQ.Band" + band + ".Freq"),
						new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamEqBand" + band + "GainSubPage",   currentName, "BayParamSubPage.EQ.Band" + band + ".Gain"),
						new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamEqBand" + band + "QSubPage",      currentName, "BayParamSubPage.EQ.Band" + band + ".Q")
				    }
                );

                // Made once per band and reused by the three switches below, so each of them pairs
                // the same panel id with a different sub-page id. parentKeywords is appended to
                // the panel name as is.
                NetworkFunctionId bandPanelId = new NetworkFunctionId("SelectBayFunctionPanelEQBand" + band + parentKeywords, AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0);
                // Combines the band's panel id with its Freq sub-page id under
                // SelectBayFunctionPanelEQBand{band}Page.FreqParam. The Gain and Q switches that
                // follow have the same shape.
                new AndSwitchFunction("SelectBayFunctionPanelEQBand" + band + "Page.FreqParam",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, currentName, new[]{
                    bandPanelId,
                    new NetworkFunctionId("SelectBayParamEqBand" + band + "FreqSubPage", AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0)
                });
                new AndSwitchFunction("SelectBayFunctionPanelEQBand" + band + "Page.GainParam",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, currentName, new[]{
                    bandPanelId,
                    new NetworkFunctionId("SelectBayParamEqBand" + band + "GainSubPage", AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0)
                });
                new AndSwitchFunction("SelectBayFunctionPanelEQBand" + band + "Page.QParam",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, currentName, new[]{
                    bandPanelId,
                    new NetworkFunctionId("SelectBayParamEqBand" + band + "QSubPage", AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0)
                });
            }
            // These three switches each gather the same sub-page from all four bands: Freq here,
            // then Gain, then Q. Their id strings must match the first strings of the band pages
            // built in the loop.
            new AndSwitchFunction("SelectAllBayParamEqFreqSubPages",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, currentName, new[]{
                new NetworkFunctionId("SelectBayParamEqBand1FreqSubPage",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0),
                new NetworkFunctionId("SelectBayParamEqBand2FreqSubPage",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0),
                new NetworkFunctionId("SelectBayParamEqBand3FreqSubPage",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0),
                new NetworkFunctionId("SelectBayParamEqBand4FreqSubPage",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0)
            });
            new AndSwitchFunction("SelectAllBayParamEqGainSubPages",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, currentName, new[]{
                new NetworkFunctionId("SelectBayParamEqBand1GainSubPage",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0),
                new NetworkFunctionId("SelectBayParamEqBand2GainSubPage",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0),
                new NetworkFunctionId("SelectBayParamEqBand3GainSubPage",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0),
                new NetworkFunctionId("SelectBayParamEqBand4GainSubPage",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0)
            });
            new AndSwitchFunction("SelectAllBayParamEqQSubPages",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, currentName, new[]{
                new NetworkFunctionId("SelectBayParamEqBand1QSubPage",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0),
                new NetworkFunctionId("SelectBayParamEqBand2QSubPage",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0),
                new NetworkFunctionId("SelectBayParamEqBand3QSubPage",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0),
                new NetworkFunctionId("SelectBayParamEqBand4QSubPage",  AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0)
            });

            // Runs once per entry of AllDynamicsSections. For each section it builds nine
            // sub-pages and then the section's AND switches, and all the names come from the
            // section's ToString text.
            for (int dynamicsSection = 0; dynamicsSection < AllDynamicsSections.Length; ++dynamicsSection)
            {
                // subpagePrefix and itemPrefix stay fixed for the whole section. For a section
                // whose text is Dyn1 they are BayParamSubPage.Dyn1. and SelectBayParamItemDyn1.
                string subpagePrefix = "BayParamSubPage." + AllDynamicsSections[dynamicsSection].ToString() + ".";
                string itemPrefix = "SelectBayParamItem" + AllDynamicsSections[dynamicsSection].ToString();
                string subpageName = "CompressorSubPage";
                // netPrefix and prefix both contain subpageName, so they are rebuilt each time
                // subpageName changes. Skipping that would give the next page's items the previous
                // page's name. Traced for Dyn1: the threshold item becomes
                // SelectBayParamItemDyn1CompressorSubPageCompressorThreshold →
                // BayParamItem.Dyn1.CompressorSubPage.CompressorThreshold.
                string netPrefix = "BayParamItem." + AllDynamicsSections[dynamicsSection].ToString() + "." + subpageName + ".";
                string prefix = itemPrefix + subpageName;

                // Compressor sub-page with eleven items: threshold, ratio, knee and make-up gain,
                // then compressor and gate attack/hold/release, then delay. Every dynamics page
                // passes firstTimer as its specifier.
                new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, subpagePrefix + "Compressor", pathHeader, firstTimer,
                    new[] {
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorThreshold", currentName, netPrefix + "CompressorThreshold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorRatio",     currentName, netPrefix + "CompressorRatio"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorKnee",      currentName, netPrefix + "CompressorKnee"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorMakeUpGain", currentName, netPrefix + "CompressorMakeUpGain"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorAttack",    currentName, netPrefix + "CompressorAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorHold",      currentName, netPrefix + "CompressorHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorRelease",   currentName, netPrefix + "CompressorRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateAttack",          currentName, netPrefix + "GateAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateHold",            currentName, netPrefix + "GateHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateRelease",         currentName, netPrefix + "GateRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorDelay",     currentName, netPrefix + "CompressorDelay")
                    }
                );

                // The filter variant keeps the timing and delay items of the compressor page and
                // replaces threshold, ratio, knee and make-up with filter frequency and bandwidth,
                // which gives nine items. The ids differ from the compressor page because
                // subpageName differs, even where the item suffix is the same.
                subpageName = "CompressorFilterSubPage";
                netPrefix = "BayParamItem." + AllDynamicsSections[dynamicsSection].ToString() + "." + subpageName + ".";
                prefix = itemPrefix + subpageName;
                new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, subpagePrefix + "CompressorFilter", pathHeader, firstTimer,
                    new[] {
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorFilterFrequency", currentName, netPrefix + "CompressorFilterFrequency"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorFilterBandwidth", currentName, netPrefix + "CompressorFilterBandwidth"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorAttack",    currentName, netPrefix + "CompressorAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorHold",      currentName, netPrefix + "CompressorHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorRelease",   currentName, netPrefix + "CompressorRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateAttack",          currentName, netPrefix + "GateAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateHold",            currentName, netPrefix + "GateHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateRelease",         currentName, netPrefix + "GateRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorDelay",     currentName, netPrefix + "CompressorDelay")
                    }
                );

                // Same eleven-item shape as the compressor page, with Limiter items in place of
                // Compressor ones. The gate timing items stay the same.
                subpageName = "LimiterSubPage";
                netPrefix = "BayParamItem." + AllDynamicsSections[dynamicsSection].ToString() + "." + subpageName + ".";
                prefix = itemPrefix + subpageName;
                new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, subpagePrefix + "Limiter", pathHeader, firstTimer,
                    new[] {
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterThreshold",    currentName, netPrefix + "LimiterThreshold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterRatio",        currentName, netPrefix + "LimiterRatio"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterKnee",         currentName, netPrefix + "LimiterKnee"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterMakeUpGain",   currentName, netPrefix + "LimiterMakeUpGain"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterAttack",       currentName, netPrefix + "LimiterAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterHold",         currentName, netPrefix + "LimiterHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterRelease",      currentName, netPrefix + "LimiterRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateAttack",          currentName, netPrefix + "GateAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateHold",            currentName, netPrefix + "GateHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateRelease",         currentName, netPrefix + "GateRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterDelay",        currentName, netPrefix + "LimiterDelay")
                    }
                );

                // Limiter filter page: two filter items followed by the seven shared timing and
                // delay items, nine in all.
                subpageName = "LimiterFilterSubPage";
                netPrefix = "BayParamItem." + AllDynamicsSections[dynamicsSection].ToString() + "." + subpageName + ".";
                prefix = itemPrefix + subpageName;
                new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, subpagePrefix + "LimiterFilter", pathHeader, firstTimer,
                    new[] {
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterFilterFrequency", currentName, netPrefix + "LimiterFilterFrequency"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterFilterBandwidth", currentName, netPrefix + "LimiterFilterBandwidth"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterAttack",       currentName, netPrefix + "LimiterAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterHold",         currentName, netPrefix + "LimiterHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterRelease",      currentName, netPrefix + "LimiterRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateAttack",          currentName, netPrefix + "GateAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateHold",            currentName, netPrefix + "GateHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateRelease",         currentName, netPrefix + "GateRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterDelay",        currentName, netPrefix + "LimiterDelay")
                    }
                );
                // The gate pages begin with gate threshold, range and knee. The rest match the
                // compressor page, including compressor make-up, timing and delay.
                subpageName = "GateCompressorSubPage";
                netPrefix = "BayParamItem." + AllDynamicsSections[dynamicsSection].ToString() + "." + subpageName + ".";
                prefix = itemPrefix + subpageName;
                new RadioGroupSelectionFunctions(
                    AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0,
                    subpagePrefix + "GateCompressor", pathHeader,
                    firstTimer,
                    new[] {
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateThreshold",       currentName, netPrefix + "GateThreshold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateRange",           currentName, netPrefix + "GateRange"     ),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateKnee",            currentName, netPrefix + "GateKnee"      ),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorMakeUpGain", currentName, netPrefix + "CompressorMakeUpGain"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorAttack",    currentName, netPrefix + "CompressorAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorHold",      currentName, netPrefix + "CompressorHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorRelease",   currentName, netPrefix + "CompressorRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateAttack",          currentName, netPrefix + "GateAttack"     ),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateHold",            currentName, netPrefix + "GateHold"       ),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateRelease",         currentName, netPrefix + "GateRelease"    ),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorDelay",     currentName, netPrefix + "CompressorDelay")
                    }
                );

                // Gate filter items followed by compressor and gate timing and compressor delay,
                // nine items.
                subpageName = "GateCompressorFilterSubPage";
                netPrefix = "BayParamItem." + AllDynamicsSections[dynamicsSection].ToString() + "." + subpageName + ".";
                prefix = itemPrefix + subpageName;
                new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, subpagePrefix + "GateCompressorFilter", pathHeader, firstTimer,
                    new[] {
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateFilterFrequency",     currentName, netPrefix + "GateFilterFrequency"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateFilterBandwidth",     currentName, netPrefix + "GateFilterBandwidth"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorAttack",        currentName, netPrefix + "CompressorAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorHold",          currentName, netPrefix + "CompressorHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorRelease",       currentName, netPrefix + "CompressorRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateAttack",              currentName, netPrefix + "GateAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateHold",                currentName, netPrefix + "GateHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateRelease",             currentName, netPrefix + "GateRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "CompressorDelay",         currentName, netPrefix + "CompressorDelay")
                    }
                );

                // Gate-with-limiter page: gate threshold, range and knee, then limiter make-up,
                // limiter and gate timing, and limiter delay.
                subpageName = "GateLimiterSubPage";
                netPrefix = "BayParamItem." + AllDynamicsSections[dynamicsSection].ToString() + "." + subpageName + ".";
                prefix = itemPrefix + subpageName;
                new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, subpagePrefix + "GateLimiter", pathHeader, firstTimer,
                    new[] {
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateThreshold",       currentName, netPrefix + "GateThreshold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateRange",           currentName, netPrefix + "GateRange"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateKnee",            currentName, netPrefix + "GateKnee"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterMakeUpGain",   currentName, netPrefix + "LimiterMakeUpGain"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterAttack",       currentName, netPrefix + "LimiterAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterHold",         currentName, netPrefix + "LimiterHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterRelease",      currentName, netPrefix + "LimiterRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateAttack",          currentName, netPrefix + "GateAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateHold",            currentName, netPrefix + "GateHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateRelease",         currentName, netPrefix + "GateRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterDelay",        currentName, netPrefix + "LimiterDelay")
                    }
                );

                // Gate filter items with limiter timing and delay, nine items. It is the limiter
                // counterpart of the gate compressor filter page.
                subpageName = "GateLimiterFilterSubPage";
                netPrefix = "BayParamItem." + AllDynamicsSections[dynamicsSection].ToString() + "." + subpageName + ".";
                prefix = itemPrefix + subpageName;
                new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, subpagePrefix + "GateLimiterFilter", pathHeader, firstTimer,
                    new[] {
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateFilterFrequency",     currentName, netPrefix + "GateFilterFrequency"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateFilterBandwidth",     currentName, netPrefix + "GateFilterBandwidth"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterAttack",           currentName, netPrefix + "LimiterAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterHold",             currentName, netPrefix + "LimiterHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterRelease",          currentName, netPrefix + "LimiterRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateAttack",              currentName, netPrefix + "GateAttack"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateHold",                currentName, netPrefix + "GateHold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "GateRelease",             currentName, netPrefix + "GateRelease"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "LimiterDelay",            currentName, netPrefix + "LimiterDelay")
                    }
                );

                // The de-esser page has only threshold, ratio and knee, with no timing or delay
                // items.
                subpageName = "DeEsserSubPage";
                netPrefix = "BayParamItem." + AllDynamicsSections[dynamicsSection].ToString() + "." + subpageName + ".";
                prefix = itemPrefix + subpageName;
                new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, subpagePrefix + "DeEsser", pathHeader, firstTimer,
                    new[] {
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "DeEsserThreshold",    currentName, netPrefix + "DeEsserThreshold"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "DeEsserRatio",        currentName, netPrefix + "DeEsserRatio"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "DeEsserKnee",         currentName, netPrefix + "DeEsserKnee")
                    }
                );
                // The last sub-page for the section has just the two de-esser filter items.
                subpageName = "DeEsserFilterSubPage";
                netPrefix = "BayParamItem." + AllDynamicsSections[dynamicsSection].ToString() + "." + subpageName + ".";
                prefix = itemPrefix + subpageName;
                new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, subpagePrefix + "DeEsserFilter", pathHeader, firstTimer,
                    new[] {
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "DeEsserFilterFrequency", currentName, netPrefix + "DeEsserFilterFrequency"),
                        new RadioGroupSelectionFunctions.FunctionDetails(prefix + "DeEsserFilterBandwidth", currentName, netPrefix + "DeEsserFilterBandwidth")
                    }
                );
                // Called after all nine pages of the section, using the same itemPrefix that began
                // every item id. It gets no prefix beyond that, so any ids it builds have to
                // follow the same itemPrefix + subpageName + item scheme.
                DynamicsBayParamAndSelectionFunctions.CreateAndSelectionFunctions(itemPrefix);
            }

            // Panner sub-page with twelve items, each mapped to a BayParamItem.Panner name. It
            // passes activeSession as its specifier.
            new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, "BayParamSubPage.Panner", pathHeader, activeSession, new RadioGroupSelectionFunctions.FunctionDetails[]
			{
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamPannerLeftRightItem", currentName, "BayParamItem.Panner.LeftRight"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamPannerWidthItem", currentName, "BayParamItem.Panner.Width"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamPannerDivergenceItem", currentName, "BayParamItem.Panner.Divergence"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamPannerFrontRearItem", currentName, "BayParamItem.Panner.FrontRear"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamPannerDepthItem", currentName, "BayParamItem.Panner.Depth"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamPannerFrontRearDivergenceItem", currentName, "BayParamItem.Panner.FrontRearDivergence"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamPannerLFEItem", currentName, "BayParamItem.Panner.LFE"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamPannerBottomTopItem", currentName, "BayParamItem.Panner.BottomTop"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamPannerHeightItem", currentName, "BayParamItem.Panner.Height"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamPanThetaAngleItem", currentName, "BayParamItem.Panner.PanThetaAngle"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamPanThetaSpreadItem", currentName, "BayParamItem.Panner.PanThetaSpread"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamPanThetaWidthItem", currentName, "BayParamItem.Panner.PanThetaWidth")
			});

            // Input sub-page with twenty items. Most trims come in A and B pairs, for example
            // SelectBayParamRearTrimItem A → BayParamItem.Input.RearTrimA. In those ids a space
            // separates the letter, while the target names have no space, so the ids must be
            // matched with the space included. It passes colorList as its specifier.
            new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, "BayParamSubPage.Input", pathHeader, colorList, new RadioGroupSelectionFunctions.FunctionDetails[]
			{
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamInputTrimItem", currentName, "BayParamItem.Input.Trim"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamInputGainItem", currentName, "BayParamItem.Input.Gain"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamInputBalanceItem A", currentName, "BayParamItem.Input.BalanceA"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamInputBalanceItem B", currentName, "BayParamItem.Input.BalanceB"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamOutputLevelItem", currentName, "BayParamItem.Input.OutputLevel"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFrontLeftRightTrimItem A", currentName, "BayParamItem.Input.FrontLeftRightTrimA"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFrontLeftRightTrimItem B", currentName, "BayParamItem.Input.FrontLeftRightTrimB"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFrontCentreTrimItem A", currentName, "BayParamItem.Input.FrontCentreTrimA"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFrontCentreTrimItem B", currentName, "BayParamItem.Input.FrontCentreTrimB"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamRearTrimItem A", currentName, "BayParamItem.Input.RearTrimA"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamRearTrimItem B", currentName, "BayParamItem.Input.RearTrimB"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamLFETrimItem A", currentName, "BayParamItem.Input.LFETrimA"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamLFETrimItem B", currentName, "BayParamItem.Input.LFETrimB"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamFaderTalkbackInjectDimItem", currentName, "BayParamItem.Input.TalkbackInjectDim"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamSideTrimItem A", currentName, "BayParamItem.Input.SideTrimA"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamSideTrimItem B", currentName, "BayParamItem.Input.SideTrimB"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamTopFrontTrimItem A", currentName, "BayParamItem.Input.TopFrontTrimA"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamTopFrontTrimItem B", currentName, "BayParamItem.Input.TopFrontTrimB"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamTopRearTrimItem A", currentName, "BayParamItem.Input.TopRearTrimA"),
				new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParamTopRearTrimItem B", currentName, "BayParamItem.Input.TopRearTrimB")
			});

            // Only these three bus kinds get gain and pan pages. Adding a
            // regularity here also needs a matching branch at line 338.
            foreach (var regularity in new[] { AssignerRegularity.Aux, AssignerRegularity.MixMinus, AssignerRegularity.TrackBus })
            {
                // Picks the specifier array for the bus kind: nodePosition for Aux, addressHeader
                // for MixMinus, idLength for TrackBus. Anything else gets null.
                FunctionGroupSpecifier[] specifier = PathRegularityConfig.IsAux(regularity) ? nodePosition :
                                                     PathRegularityConfig.IsMixMinus(regularity) ? addressHeader :
                                                     PathRegularityConfig.IsTrackBus(regularity) ? idLength : null;
                // Reached only if none of the three checks matches. The assert reports it, and
                // continue skips that bus kind, so no page is built for it.
                if (specifier == null)
                {
                    PriroraAssert.Assert(false, "BayParam needs support for a new type of Bus Section");
                    continue;
                }

                // The sub-page list starts empty for each bus kind and fills according to its
                // routing flags. handleString repeats the regularity text, so for a kind whose
                // text is R the sub-pages are named BayParamSubPage.R.R.Gain and so on.
                List<RadioGroupSelectionFunctions.FunctionDetails> subpageFunctions = new List<RadioGroupSelectionFunctions.FunctionDetails>();
                // just look at active Pan and Level
                string handleString = "BayParamSubPage." + regularity.ToString() + "." + regularity.ToString();
                // These five flags decide which entries get added below. Either level flag adds
                // gain, the backfeed flag adds backfeed gain, and either pan flag adds the six pan
                // entries.
                bool panAtRegLevel = PathRegularityConfig.HasPerBusLevelAsBusRoutingDest(regularity),
                     panAtTypeLevel = PathRegularityConfig.HasPerBusTypeLevelAsBusRoutingDest(regularity),
                     stereoPanAtRegLevel = PathRegularityConfig.HasPerBusPanAsBusRoutingDest(regularity),
                     stereoPanAtTypeLevel = PathRegularityConfig.HasPerBusTypePanAsBusRoutingDest(regularity),
                     hasBackfeedRouteToBackfeed = PathRegularityConfig.IsBackfeedBusRegularity(regularity);

                // One gain entry is added whether one level flag is true or both, so the two never
                // produce a duplicate.
                if (panAtRegLevel || panAtTypeLevel)
                    subpageFunctions.Add(new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParam" + regularity.ToString() + "GainSubPage", currentName, handleString + ".Gain"));
                // Checked separately from the level flags, so a bus kind can have a backfeed gain
                // entry without a plain gain entry.
                if (hasBackfeedRouteToBackfeed)
                    subpageFunctions.Add(new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParam" + regularity.ToString() + "BackfeedGainSubPage", currentName, handleString + ".BackfeedGain"));
                // All six pan entries are added together: left/right, width, divergence,
                // front/rear, depth and LFE. No flag adds only some of them.
                if (stereoPanAtRegLevel || stereoPanAtTypeLevel)
                {
                    subpageFunctions.Add(new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParam" + regularity.ToString() + "PanLeftRightSubPage", currentName, handleString + ".PanLeftRight"));
                    subpageFunctions.Add(new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParam" + regularity.ToString() + "PanWidthSubPage", currentName, handleString + ".PanWidth"));
                    subpageFunctions.Add(new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParam" + regularity.ToString() + "PanDivergenceSubPage", currentName, handleString + ".PanDivergence"));
                    subpageFunctions.Add(new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParam" + regularity.ToString() + "PanFrontRearSubPage", currentName, handleString + ".PanFrontRear"));
                    subpageFunctions.Add(new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParam" + regularity.ToString() + "PanDepthSubPage", currentName, handleString + ".PanDepth"));
                    subpageFunctions.Add(new RadioGroupSelectionFunctions.FunctionDetails("SelectBayParam" + regularity.ToString() + "PanLFESubPage", currentName, handleString + ".PanLFE"));
                }

                // Example: a kind with only a level flag gets one choice,
                // SelectBayParamRGainSubPage → BayParamSubPage.R.R.Gain, on page BayParamPage.R.R.
                // A kind with no flags set gets no page. Unlike the other sub-pages this one
                // passes currentCaption, along with the specifier chosen above.
                if (subpageFunctions.Count > 0)
                    new RadioGroupSelectionFunctions(AssignerRegularity.AssignerRegularity_BayFaderPageRegularity, 0, 0, "BayParamPage." + regularity.ToString() + "." + regularity.ToString(), currentCaption, specifier, subpageFunctions.ToArray());
            }
        }
    }
}
