/*
 * Builds, for each function-group specifier in parentMessage, a set of per-section function
 * groups. Each group describes which assignable parameters a bay offers and where they sit in a
 * tree of pages and items. Local factory functions create the ItemDescriptor leaves and pages.
 * Each section reads capability flags from PathRegularityConfig for the specifier's regularity,
 * then either hands a page tree to ResolveActivity or, when the capability is missing, adds
 * activeNames with null keywords instead. The fader, input and backfeed-gain entries keep a fixed
 * layout by putting placeholder items where a capability is absent, rather than dropping the
 * entry. Each iteration builds fresh groups and carries nothing into the next; it only reads class
 * members such as pathHeader, currentCaption and parentKeywords.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.Effects.AssignerConfig.GroupBuilders;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class BayParamFunctionGroups : GroupBuilder
    {
        /// <summary>
        /// Takes no parameters and returns nothing. All inputs are class members (parentMessage,
        /// pathHeader, currentCaption, parentKeywords, captionToken, activeNames and the section
        /// group-name constants). All results are the FunctionGroup objects built here and the
        /// ResolveActivity and AddFunctionGroup calls made on them.
        /// </summary>
        private void ClearOptions()
        {
            // Leaf item bound to a named function with AssignerFunctionLocation.Path, leaving
            // regularity and regular null. index and pagingFunction are optional and default to
            // null. EQ passes band numbers 1 to 4 as the index, and the bus section passes -2
            // together with a paging function.
            ItemDescriptor Item(string path, string functionName, string caption, int? index = null, PagingFunction pagingFunction = null) =>
                new ItemDescriptor(path, functionName, null, null, index, AssignerFunctionLocation.Path, pagingFunction, caption, null);

            // Placeholder leaf that keeps a slot at the given path. It takes its function name,
            // regularity and regular from NoFunctionId, and its caption is always pathHeader.
            ItemDescriptor NoFunctionItem(string path) =>
                new ItemDescriptor(path, NoFunctionId.Name, NoFunctionId.Regularity, NoFunctionId.Regular, null, AssignerFunctionLocation.Path, null, pathHeader, null);

            // Input-section placeholder built differently from NoFunctionItem: it uses the literal
            // name "No Function", Console regularity, regular 0, index 0 and
            // AssignerFunctionLocation.Global rather than Path.
            ItemDescriptor UnavailableInputItem(string path) =>
                new ItemDescriptor(path, "No Function", AssignerRegularity.Console, 0, 0, AssignerFunctionLocation.Global, null, pathHeader, null);

            // Item with a fixed Dynamics regularity, regular 0 and index 0. The function name is
            // passed without the dynamics-section prefix, so the limiter and de-esser pages of
            // every dynamics section point at the same name (for example "DynamicsLimiterAttack").
            // Most other dynamics items use section-prefixed names.
            ItemDescriptor SharedDynamicsItem(string path, string functionName) =>
                new ItemDescriptor(path, functionName, AssignerRegularity.Dynamics, 0, 0, AssignerFunctionLocation.Path, null, pathHeader, null);

            // Picks a real Item captioned with pathHeader when the capability is present, or a
            // NoFunctionItem when it is not. The path exists either way, so the page keeps the
            // same entries for every regularity.
            ItemDescriptor FaderItem(string path, bool available, string functionName) =>
                available ? Item(path, functionName, pathHeader) : NoFunctionItem(path);

            // Container node with no function name, regularity or index. Its children are either
            // further pages or leaf items, so nested Page calls build each section's tree (page,
            // sub-page, items).
            ItemDescriptor Page(string path, string caption, ItemDescriptor[] children) =>
                new ItemDescriptor(path, null, null, null, null, AssignerFunctionLocation.Path, null, caption, children);

            // One full pass of group building per specifier. The groups of one specifier are
            // independent of those of any other.
            foreach (FunctionGroupSpecifier spec in parentMessage)
            {
                // Every PathRegularityConfig capability check below uses this value, except the
                // bus-only flags, which take the bus type alone.
                AssignerRegularity regular = spec.Regularity;
                // Top-level group for the specifier. It only gets captionToken with the keyword
                // "Section" and never a page tree.
                var regularBayGroup = new FunctionGroup(
                    spec.ToFunctionGroupId(TopLevelGroupName)
                    );
                regularBayGroup.AddFunctionGroup(captionToken, "Section");

                // The four fader-related flags are computed once and reused by the main fader page
                // and by every automix group page built below. Both pages therefore show the same
                // availability for the same regularity.
                bool hasFader = PathRegularityConfig.HasFader(regular);
                bool hasSecondFader = PathRegularityConfig.HasSecondFader(regular);
                bool hasAutoMix = PathRegularityConfig.HasAutoMix(regular);
                bool hasAfvControl = PathRegularityConfig.ControlledByAfv(regular);

                // Collects the main fader sub-page followed by one sub-page per automix group, in
                // that order. It is turned into the children of the single fader page further
                // down.
                var allFaderFunctions = new List<ItemDescriptor>();
                // Ten entries in a fixed order. A missing capability replaces only that slot with
                // a NoFunctionItem. Example: a regularity with faders but no automix still gets
                // all ten paths, with "BayParamItem.Fader.Weight" pointing at NoFunctionId.
                var faderFunctions = new[]
                {
                    FaderItem("BayParamItem.Fader.Gain", hasFader, "FaderGain"),
                    FaderItem("BayParamItem.Fader.Gain2", hasSecondFader, "FaderGain2"),
                    FaderItem("BayParamItem.Fader.AFVDelayTime", hasAfvControl, "AFVDelayTime"),
                    FaderItem("BayParamItem.Fader.AFVRiseTime", hasAfvControl, "AFVRiseTime"),
                    FaderItem("BayParamItem.Fader.AFVOnTime", hasAfvControl, "AFVOnTime"),
                    FaderItem("BayParamItem.Fader.AFVHoldTime", hasAfvControl, "AFVHoldTime"),
                    FaderItem("BayParamItem.Fader.AFVFallTime", hasAfvControl, "AFVFallTime"),
                    FaderItem("BayParamItem.Fader.AFVOnLevel", hasAfvControl, "AFVOnLevel"),
                    FaderItem("BayParamItem.Fader.AFVOffLevel", hasAfvControl, "AFVOffLevel"),
                    FaderItem("BayParamItem.Fader.Weight", hasAutoMix, "AutoMixMemberWeight")
                };

                // The main fader sub-page is added first, so it always precedes the automix group
                // pages in the fader page's children.
                allFaderFunctions.Add(Page("BayParamSubPage.Fader.Weight",
                    currentCaption,
                    faderFunctions
                    ));

                // One extra sub-page per regular that AssignerRegularityHelper reports for
                // AutoMix. The group number is appended to each path. Example: group 2 gives items
                // such as "BayParamItem.Fader.Gain.Group2" on a page named
                // "BayParamSubPage.Fader.Depth2", with no ".Group" in the page name.
                foreach (int autoMixGroup in AssignerRegularityHelper.AllRegulars(AssignerRegularity.AutoMix))
                {
                    // The first nine entries repeat the main page's fader functions under
                    // group-suffixed paths. The tenth replaces the weight item with a depth item.
                    var groupFunctions = new[]
                    {
                        FaderItem("BayParamItem.Fader.Gain.Group" + autoMixGroup, hasFader, "FaderGain"),
                        FaderItem("BayParamItem.Fader.Gain2.Group" + autoMixGroup, hasSecondFader, "FaderGain2"),
                        FaderItem("BayParamItem.Fader.AFVDelayTime.Group" + autoMixGroup, hasAfvControl, "AFVDelayTime"),
                        FaderItem("BayParamItem.Fader.AFVRiseTime.Group" + autoMixGroup, hasAfvControl, "AFVRiseTime"),
                        FaderItem("BayParamItem.Fader.AFVOnTime.Group" + autoMixGroup, hasAfvControl, "AFVOnTime"),
                        FaderItem("BayParamItem.Fader.AFVHoldTime.Group" + autoMixGroup, hasAfvControl, "AFVHoldTime"),
                        FaderItem("BayParamItem.Fader.AFVFallTime.Group" + autoMixGroup, hasAfvControl, "AFVFallTime"),
                        FaderItem("BayParamItem.Fader.AFVOnLevel.Group" + autoMixGroup, hasAfvControl, "AFVOnLevel"),
                        FaderItem("BayParamItem.Fader.AFVOffLevel.Group" + autoMixGroup, hasAfvControl, "AFVOffLevel"),
                        new ItemDescriptor("BayParamItem.Fader.Depth.Group" + autoMixGroup,
                            "AutoMixGroupSlaveDepth",
                            AssignerRegularity.AutoMix,
                            autoMixGroup,
                            null,
                            AssignerFunctionLocation.Path,
                            null,
                            pathHeader,
                            null)
                    };

                    // The page name is "BayParamSubPage.Fader.Depth" plus the group number. That
                    // number also appears in the item paths, keeping page and item names for one
                    // group in step.
                    allFaderFunctions.Add(Page("BayParamSubPage.Fader.Depth" + autoMixGroup,
                        currentCaption,
                        groupFunctions
                        ));
                }

                // The fader section never takes the activeNames fallback: it is always resolved,
                // because unavailable fader functions already appear as NoFunctionId placeholders.
                var faderSectionGroup = new FunctionGroup(
                    spec.ToFunctionGroupId(FaderSectionGroupName)
                    );
                // A single top-level fader page with a null caption wraps every fader sub-page, so
                // the page count inside it is one plus the number of automix groups.
                ResolveActivity(faderSectionGroup, new[]
                {
                    Page("BayParamPage.Fader", null, allFaderFunctions.ToArray())
                });

                // The delay group is created for every specifier and is filled by one of the two
                // branches below.
                var delaySectionGroup = new FunctionGroup(
                    spec.ToFunctionGroupId(DelaySectionGroupName)
                    );

                // With delay, the tree is three levels deep: container page, delay page, then one
                // "Delay" item captioned with currentCaption. Without delay, the group receives
                // only activeNames with null keywords and no pages.
                if (PathRegularityConfig.HasDelay(regular))
                    ResolveActivity(delaySectionGroup, new[]
                    {
                        Page("BayParamPage.AllPassDelay.Delay.Container", null, new[]
                        {
                            Page("BayParamPage.AllPassDelay.Delay", null, new[]
                            {
                                Item("BayParamSubPage.AllPassDelay.Delay.Delay",
                                    "Delay",
                                    currentCaption)
                            })
                        })
                    });
                else
                    delaySectionGroup.AddFunctionGroup(activeNames, null);

                // The EQ group follows the same resolve-or-fallback pattern as delay.
                var eqSectionGroup = new FunctionGroup(
                    spec.ToFunctionGroupId(EqSectionGroupName)
                    );
                // Seven fixed slots, built before the capability check and used only when the
                // regularity has EQ. Pages here take parentKeywords as their caption, while their
                // items take currentCaption.
                var eqOptionFunctionList = new ItemDescriptor[7];
                // The high-pass and low-pass pages share the function name "FilterFreq" and differ
                // only by index, 1 for HPF and 2 for LPF.
                eqOptionFunctionList[0] = Page("BayParamPage.EQ.HPF", parentKeywords, new[]
                {
                    Item("BayParamSubPage.EQ.HPF.Freq", "FilterFreq", currentCaption, 1)
                });
                eqOptionFunctionList[1] = Page("BayParamPage.EQ.LPF", parentKeywords, new[]
                {
                    Item("BayParamSubPage.EQ.LPF.Freq", "FilterFreq", currentCaption, 2)
                });
                // Each band page holds frequency, gain and Q for one band. The band number is
                // passed as the index to the shared "EQFreq", "EQGain" and "EQQ" functions, so
                // Band3 uses index 3 for all three.
                eqOptionFunctionList[2] = Page("BayParamPage.EQ.Band1", parentKeywords, new[]
                {
                    Item("BayParamSubPage.EQ.Band1.Freq", "EQFreq", currentCaption, 1),
                    Item("BayParamSubPage.EQ.Band1.Gain", "EQGain", currentCaption, 1),
                    Item("BayParamSubPage.EQ.Band1.Q", "EQQ", currentCaption, 1)
                });
                eqOptionFunctionList[3] = Page("BayParamPage.EQ.Band2", parentKeywords, new[]
                {
                    Item("BayParamSubPage.EQ.Band2.Freq", "EQFreq", currentCaption, 2),
                    Item("BayParamSubPage.EQ.Band2.Gain", "EQGain", currentCaption, 2),
                    Item("BayParamSubPage.EQ.Band2.Q", "EQQ", currentCaption, 2)
                });
                eqOptionFunctionList[4] = Page("BayParamPage.EQ.Band3", parentKeywords, new[]
                {
                    Item("BayParamSubPage.EQ.Band3.Freq", "EQFreq", currentCaption, 3),
                    Item("BayParamSubPage.EQ.Band3.Gain", "EQGain", currentCaption, 3),
                    Item("BayParamSubPage.EQ.Band3.Q", "EQQ", currentCaption, 3)
                });
                eqOptionFunctionList[5] = Page("BayParamPage.EQ.Band4", parentKeywords, new[]
                {
                    Item("BayParamSubPage.EQ.Band4.Freq", "EQFreq", currentCaption, 4),
                    Item("BayParamSubPage.EQ.Band4.Gain", "EQGain", currentCaption, 4),
                    Item("BayParamSubPage.EQ.Band4.Q", "EQQ", currentCaption, 4)
                });
                // The FFT overlay item passes no index, unlike the filter and band items.
                eqOptionFunctionList[6] = Page("BayParamPage.EQ.FFTOvrl", parentKeywords, new[]
                {
                    Item("BayParamSubPage.EQ.FFTOvrl.Offset", "FFTOverlayOffset", currentCaption)
                });

                // All seven EQ pages sit under one container page named by EqContainerGroupName,
                // with a null caption.
                if (PathRegularityConfig.HasEQ(regular))
                    ResolveActivity(eqSectionGroup, new[]
                    {
                        Page(EqContainerGroupName, null, eqOptionFunctionList)
                    });
                else
                    eqSectionGroup.AddFunctionGroup(activeNames, null);

                // One group per entry of AllDynamicsSections, each named SectionGroupNameStub plus
                // the section's text. The groups are created whether or not the regularity has
                // dynamics, so both branches below have a group to fill.
                var dynamSectionGroups = new FunctionGroup[AllDynamicsSections.Length];
                for (int i = 0; i < AllDynamicsSections.Length; i++)
                {
                    dynamSectionGroups[i] = new FunctionGroup(
                        spec.ToFunctionGroupId(SectionGroupNameStub + AllDynamicsSections[i].ToString())
                        );
                }

                // For each dynamics section, ten sub-pages are built with the same structure. Only
                // the section text in paths and function names changes between sections.
                if (PathRegularityConfig.HasDynamics(regular))
                    for (int index = 0; index < AllDynamicsSections.Length; index++)
                    {
                        // Example for a section whose text is S: compPrefix is "BayParamItem.S."
                        // and the compressor items live under "BayParamItem.S.CompressorSubPage.".
                        // Their function names are S followed by the parameter, such as
                        // "SCompThreshold".
                        string compPrefix = @"BayParamItem." + AllDynamicsSections[index].ToString() + @".";
                        string dynamPrefix = compPrefix + @"CompressorSubPage.";
                        // Compressor sub-page, 11 items: threshold, ratio, knee, make-up gain,
                        // attack, hold, release, three gate timing controls and look-ahead delay.
                        // All use section-prefixed function names.
                        var compOptionFunctionList1 = new ItemDescriptor[11];
                        compOptionFunctionList1[0] = Item(dynamPrefix + @"CompressorThreshold",
                            AllDynamicsSections[index].ToString() + "CompThreshold",
                            pathHeader
                            );
                        compOptionFunctionList1[1] = Item(dynamPrefix + @"CompressorRatio",
                            AllDynamicsSections[index].ToString() + "CompRatio",
                            pathHeader
                            );
                        compOptionFunctionList1[2] = Item(dynamPrefix + @"CompressorKnee",
                            AllDynamicsSections[index].ToString() + "CompKnee",
                            pathHeader
                            );
                        compOptionFunctionList1[3] = Item(dynamPrefix + @"CompressorMakeUpGain",
                            AllDynamicsSections[index].ToString() + "CompMakeUp",
                            pathHeader
                            );
                        compOptionFunctionList1[4] = Item(dynamPrefix + @"CompressorAttack",
                            AllDynamicsSections[index].ToString() + "CompAttack",
                            pathHeader
                            );
                        compOptionFunctionList1[5] = Item(dynamPrefix + @"CompressorHold",
                            AllDynamicsSections[index].ToString() + "CompHold",
                            pathHeader
                            );
                        compOptionFunctionList1[6] = Item(dynamPrefix + @"CompressorRelease",
                            AllDynamicsSections[index].ToString() + "CompRelease",
                            pathHeader
                            );
                        compOptionFunctionList1[7] = Item(dynamPrefix + @"GateAttack",
                            AllDynamicsSections[index].ToString() + "GateAttack",
                            pathHeader
                            );
                        compOptionFunctionList1[8] = Item(dynamPrefix + @"GateHold",
                            AllDynamicsSections[index].ToString() + "GateHold",
                            pathHeader
                            );
                        compOptionFunctionList1[9] = Item(dynamPrefix + @"GateRelease",
                            AllDynamicsSections[index].ToString() + "GateRelease",
                            pathHeader
                            );
                        // The path ends in "CompressorDelay" but the function name ends in
                        // "LookaheadDelay". The item path and the function name are matched only
                        // through this call, not by spelling.
                        compOptionFunctionList1[10] = Item(dynamPrefix + @"CompressorDelay",
                            AllDynamicsSections[index].ToString() + "LookaheadDelay",
                            pathHeader
                            );
                        var dynamPage1OptionFunctionList = compOptionFunctionList1;

                        // Compressor-filter sub-page, 9 items: the filter's frequency and
                        // bandwidth, then the same attack, hold, release, gate and look-ahead
                        // functions as the compressor page. Those functions can be reached from
                        // both sub-pages through different paths.
                        dynamPrefix = compPrefix + @"CompressorFilterSubPage.";
                        var compOptionFunctionList2 = new ItemDescriptor[9];
                        compOptionFunctionList2[0] = Item(dynamPrefix + @"CompressorFilterFrequency",
                            AllDynamicsSections[index].ToString() + "CompFilterFreq",
                            pathHeader
                            );
                        compOptionFunctionList2[1] = Item(dynamPrefix + @"CompressorFilterBandwidth",
                            AllDynamicsSections[index].ToString() + "CompFilterBandwidth",
                            pathHeader
                            );
                        compOptionFunctionList2[2] = Item(dynamPrefix + @"CompressorAttack",
                            AllDynamicsSections[index].ToString() + "CompAttack",
                            pathHeader
                            );
                        compOptionFunctionList2[3] = Item(dynamPrefix + @"CompressorHold",
                            AllDynamicsSections[index].ToString() + "CompHold",
                            pathHeader
                            );
                        compOptionFunctionList2[4] = Item(dynamPrefix + @"CompressorRelease",
                            AllDynamicsSections[index].ToString() + "CompRelease",
                            pathHeader
                            );
                        compOptionFunctionList2[5] = Item(dynamPrefix + @"GateAttack",
                            AllDynamicsSections[index].ToString() + "GateAttack",
                            pathHeader
                            );
                        compOptionFunctionList2[6] = Item(dynamPrefix + @"GateHold",
                            AllDynamicsSections[index].ToString() + "GateHold",
                            pathHeader
                            );
                        compOptionFunctionList2[7] = Item(dynamPrefix + @"GateRelease",
                            AllDynamicsSections[index].ToString() + "GateRelease",
                            pathHeader
                            );
                        compOptionFunctionList2[8] = Item(dynamPrefix + @"CompressorDelay",
                            AllDynamicsSections[index].ToString() + "LookaheadDelay",
                            pathHeader
                            );
                        var dynamPage2OptionFunctionList = compOptionFunctionList2;

                        // Limiter sub-page, 11 items. Threshold, make-up gain, release and the
                        // gate controls are per section. Ratio, knee, attack, hold and look-ahead
                        // delay come from SharedDynamicsItem, so they carry the Dynamics
                        // regularity and unprefixed names.
                        dynamPrefix = compPrefix + @"LimiterSubPage.";
                        var compOptionFunctionList3 = new ItemDescriptor[11];
                        compOptionFunctionList3[0] = Item(dynamPrefix + @"LimiterThreshold",
                            AllDynamicsSections[index].ToString() + "LimiterThreshold",
                            pathHeader
                            );
                        // Shared limiter ratio: the same function name for every dynamics section,
                        // unlike the section-prefixed threshold above.
                        compOptionFunctionList3[1] = SharedDynamicsItem(dynamPrefix + @"LimiterRatio",
                            "DynamicsLimiterRatio"
                            );
                        compOptionFunctionList3[2] = SharedDynamicsItem(dynamPrefix + @"LimiterKnee",
                            "DynamicsLimiterKnee"
                            );
                        compOptionFunctionList3[3] = Item(dynamPrefix + @"LimiterMakeUpGain",
                            AllDynamicsSections[index].ToString() + "LimiterMakeUp",
                            pathHeader
                            );
                        compOptionFunctionList3[4] = SharedDynamicsItem(dynamPrefix + @"LimiterAttack",
                            "DynamicsLimiterAttack"
                            );
                        compOptionFunctionList3[5] = SharedDynamicsItem(dynamPrefix + @"LimiterHold",
                            "DynamicsLimiterHold"
                            );
                        compOptionFunctionList3[6] = Item(dynamPrefix + @"LimiterRelease",
                            AllDynamicsSections[index].ToString() + "LimiterRelease",
                            pathHeader
                            );
                        compOptionFunctionList3[7] = Item(dynamPrefix + @"GateAttack",
                            AllDynamicsSections[index].ToString() + "GateAttack",
                            pathHeader
                            );
                        compOptionFunctionList3[8] = Item(dynamPrefix + @"GateHold",
                            AllDynamicsSections[index].ToString() + "GateHold",
                            pathHeader
                            );
                        compOptionFunctionList3[9] = Item(dynamPrefix + @"GateRelease",
                            AllDynamicsSections[index].ToString() + "GateRelease",
                            pathHeader
                            );
                        compOptionFunctionList3[10] = SharedDynamicsItem(dynamPrefix + @"LimiterDelay",
                            "DynamicsLimiterLookaheadDelay"
                            );
                        var dynamPage3OptionFunctionList = compOptionFunctionList3;

                        // Limiter-filter sub-page, 9 items, mirroring the compressor-filter
                        // layout. It reuses the shared limiter attack, hold and look-ahead
                        // functions together with the per-section limiter release and gate
                        // controls.
                        dynamPrefix = compPrefix + @"LimiterFilterSubPage.";
                        var compOptionFunctionList4 = new ItemDescriptor[9];
                        compOptionFunctionList4[0] = Item(dynamPrefix + @"LimiterFilterFrequency",
                            AllDynamicsSections[index].ToString() + "LimiterFilterFreq",
                            pathHeader
                            );
                        compOptionFunctionList4[1] = Item(dynamPrefix + @"LimiterFilterBandwidth",
                            AllDynamicsSections[index].ToString() + "LimiterFilterBandwidth",
                            pathHeader
                            );
                        compOptionFunctionList4[2] = SharedDynamicsItem(dynamPrefix + @"LimiterAttack",
                            "DynamicsLimiterAttack"
                            );
                        compOptionFunctionList4[3] = SharedDynamicsItem(dynamPrefix + @"LimiterHold",
                            "DynamicsLimiterHold"
                            );
                        compOptionFunctionList4[4] = Item(dynamPrefix + @"LimiterRelease",
                            AllDynamicsSections[index].ToString() + "LimiterRelease",
                            pathHeader
                            );
                        compOptionFunctionList4[5] = Item(dynamPrefix + @"GateAttack",
                            AllDynamicsSections[index].ToString() + "GateAttack",
                            pathHeader
                            );
                        compOptionFunctionList4[6] = Item(dynamPrefix + @"GateHold",
                            AllDynamicsSections[index].ToString() + "GateHold",
                            pathHeader
                            );
                        compOptionFunctionList4[7] = Item(dynamPrefix + @"GateRelease",
                            AllDynamicsSections[index].ToString() + "GateRelease",
                            pathHeader
                            );
                        compOptionFunctionList4[8] = SharedDynamicsItem(dynamPrefix + @"LimiterDelay",
                            "DynamicsLimiterLookaheadDelay"
                            );
                        var dynamPage4OptionFunctionList = compOptionFunctionList4;

                        // Gate-compressor sub-page, 11 items. The first three replace the
                        // compressor's threshold, ratio and knee with gate threshold, range and
                        // knee, and the rest repeat the compressor page's functions. The paths use
                        // the GateCompressorSubPage prefix.
                        dynamPrefix = compPrefix + @"GateCompressorSubPage.";
                        var compOptionFunctionList5 = new ItemDescriptor[11];
                        compOptionFunctionList5[0] = Item(dynamPrefix + @"GateThreshold",
                            AllDynamicsSections[index].ToString() + "GateThreshold",
                            pathHeader
                            );
                        compOptionFunctionList5[1] = Item(dynamPrefix + @"GateRange",
                            AllDynamicsSections[index].ToString() + "GateRange",
                            pathHeader
                            );
                        compOptionFunctionList5[2] = Item(dynamPrefix + @"GateKnee",
                            AllDynamicsSections[index].ToString() + "GateKnee",
                            pathHeader
                            );
                        compOptionFunctionList5[3] = Item(dynamPrefix + "CompressorMakeUpGain",
                            AllDynamicsSections[index].ToString() + "CompMakeUp",
                            pathHeader
                            );
                        compOptionFunctionList5[4] = Item(dynamPrefix + @"CompressorAttack",
                            AllDynamicsSections[index].ToString() + "CompAttack",
                            pathHeader
                            );
                        compOptionFunctionList5[5] = Item(dynamPrefix + @"CompressorHold",
                            AllDynamicsSections[index].ToString() + "CompHold",
                            pathHeader
                            );
                        compOptionFunctionList5[6] = Item(dynamPrefix + @"CompressorRelease",
                            AllDynamicsSections[index].ToString() + "CompRelease",
                            pathHeader
                            );
                        compOptionFunctionList5[7] = Item(dynamPrefix + @"GateAttack",
                            AllDynamicsSections[index].ToString() + "GateAttack",
                            pathHeader
                            );
                        compOptionFunctionList5[8] = Item(dynamPrefix + @"GateHold",
                            AllDynamicsSections[index].ToString() + "GateHold",
                            pathHeader
                            );
                        compOptionFunctionList5[9] = Item(dynamPrefix + @"GateRelease",
                            AllDynamicsSections[index].ToString() + "GateRelease",
                            pathHeader
                            );
                        compOptionFunctionList5[10] = Item(dynamPrefix + @"CompressorDelay",
                            AllDynamicsSections[index].ToString() + "LookaheadDelay",
                            pathHeader
                            );
                        var dynamPage5OptionFunctionList = compOptionFunctionList5;

                        // Gate-compressor-filter sub-page, 9 items: the gate filter's frequency
                        // and bandwidth, followed by the same seven timing functions as the
                        // compressor-filter page.
                        dynamPrefix = compPrefix + @"GateCompressorFilterSubPage.";
                        var compOptionFunctionList6 = new ItemDescriptor[9];
                        compOptionFunctionList6[0] = Item(dynamPrefix + @"GateFilterFrequency",
                            AllDynamicsSections[index].ToString() + "GateFilterFreq",
                            pathHeader
                            );
                        compOptionFunctionList6[1] = Item(dynamPrefix + @"GateFilterBandwidth",
                            AllDynamicsSections[index].ToString() + "GateFilterBandwidth",
                            pathHeader
                            );
                        compOptionFunctionList6[2] = Item(dynamPrefix + @"CompressorAttack",
                            AllDynamicsSections[index].ToString() + "CompAttack",
                            pathHeader
                            );
                        compOptionFunctionList6[3] = Item(dynamPrefix + @"CompressorHold",
                            AllDynamicsSections[index].ToString() + "CompHold",
                            pathHeader
                            );
                        compOptionFunctionList6[4] = Item(dynamPrefix + @"CompressorRelease",
                            AllDynamicsSections[index].ToString() + "CompRelease",
                            pathHeader
                            );
                        compOptionFunctionList6[5] = Item(dynamPrefix + @"GateAttack",
                            AllDynamicsSections[index].ToString() + "GateAttack",
                            pathHeader
                            );
                        compOptionFunctionList6[6] = Item(dynamPrefix + @"GateHold",
                            AllDynamicsSections[index].ToString() + "GateHold",
                            pathHeader
                            );
                        compOptionFunctionList6[7] = Item(dynamPrefix + @"GateRelease",
                            AllDynamicsSections[index].ToString() + "GateRelease",
                            pathHeader
                            );
                        compOptionFunctionList6[8] = Item(dynamPrefix + @"CompressorDelay",
                            AllDynamicsSections[index].ToString() + "LookaheadDelay",
                            pathHeader
                            );
                        var dynamPage6OptionFunctionList = compOptionFunctionList6;

                        // Gate-limiter sub-page, 11 items: gate threshold, range and knee, then
                        // the limiter's make-up gain and release plus the shared limiter attack,
                        // hold and look-ahead functions.
                        dynamPrefix = compPrefix + @"GateLimiterSubPage.";
                        var compOptionFunctionList7 = new ItemDescriptor[11];
                        compOptionFunctionList7[0] = Item(dynamPrefix + @"GateThreshold",
                            AllDynamicsSections[index].ToString() + "GateThreshold",
                            pathHeader
                            );
                        compOptionFunctionList7[1] = Item(dynamPrefix + @"GateRange",
                            AllDynamicsSections[index].ToString() + "GateRange",
                            pathHeader
                            );
                        compOptionFunctionList7[2] = Item(dynamPrefix + @"GateKnee",
                            AllDynamicsSections[index].ToString() + "GateKnee",
                            pathHeader
                            );
                        compOptionFunctionList7[3] = Item(dynamPrefix + @"LimiterMakeUpGain",
                            AllDynamicsSections[index].ToString() + "LimiterMakeUp",
                            pathHeader
                            );
                        compOptionFunctionList7[4] = SharedDynamicsItem(dynamPrefix + @"LimiterAttack",
                            "DynamicsLimiterAttack"
                            );
                        compOptionFunctionList7[5] = SharedDynamicsItem(dynamPrefix + @"LimiterHold",
                            "DynamicsLimiterHold"
                            );
                        compOptionFunctionList7[6] = Item(dynamPrefix + @"LimiterRelease",
                            AllDynamicsSections[index].ToString() + "LimiterRelease",
                            pathHeader
                            );
                        compOptionFunctionList7[7] = Item(dynamPrefix + @"GateAttack",
                            AllDynamicsSections[index].ToString() + "GateAttack",
                            pathHeader
                            );
                        compOptionFunctionList7[8] = Item(dynamPrefix + @"GateHold",
                            AllDynamicsSections[index].ToString() + "GateHold",
                            pathHeader
                            );
                        compOptionFunctionList7[9] = Item(dynamPrefix + @"GateRelease",
                            AllDynamicsSections[index].ToString() + "GateRelease",
                            pathHeader
                            );
                        compOptionFunctionList7[10] = SharedDynamicsItem(dynamPrefix + @"LimiterDelay",
                            "DynamicsLimiterLookaheadDelay"
                            );
                        var dynamPage7OptionFunctionList = compOptionFunctionList7;

                        // Gate-limiter-filter sub-page, 9 items: the gate filter's frequency and
                        // bandwidth, followed by the same limiter and gate timing functions as the
                        // limiter-filter page.
                        dynamPrefix = compPrefix + @"GateLimiterFilterSubPage.";
                        var compOptionFunctionList8 = new ItemDescriptor[9];
                        compOptionFunctionList8[0] = Item(dynamPrefix + @"GateFilterFrequency",
                            AllDynamicsSections[index].ToString() + "GateFilterFreq",
                            pathHeader
                            );
                        compOptionFunctionList8[1] = Item(dynamPrefix + @"GateFilterBandwidth",
                            AllDynamicsSections[index].ToString() + "GateFilterBandwidth",
                            pathHeader
                            );
                        compOptionFunctionList8[2] = SharedDynamicsItem(dynamPrefix + @"LimiterAttack",
                            "DynamicsLimiterAttack"
                            );
                        compOptionFunctionList8[3] = SharedDynamicsItem(dynamPrefix + @"LimiterHold",
                            "DynamicsLimiterHold"
                            );
                        compOptionFunctionList8[4] = Item(dynamPrefix + @"LimiterRelease",
                            AllDynamicsSections[index].ToString() + "LimiterRelease",
                            pathHeader
                            );
                        compOptionFunctionList8[5] = Item(dynamPrefix + @"GateAttack",
                            AllDynamicsSections[index].ToString() + "GateAttack",
                            pathHeader
                            );
                        compOptionFunctionList8[6] = Item(dynamPrefix + @"GateHold",
                            AllDynamicsSections[index].ToString() + "GateHold",
                            pathHeader
                            );
                        compOptionFunctionList8[7] = Item(dynamPrefix + @"GateRelease",
                            AllDynamicsSections[index].ToString() + "GateRelease",
                            pathHeader
                            );
                        compOptionFunctionList8[8] = SharedDynamicsItem(dynamPrefix + @"LimiterDelay",
                            "DynamicsLimiterLookaheadDelay"
                            );
                        var dynamPage8OptionFunctionList = compOptionFunctionList8;

                        // De-esser sub-page, 3 items: per-section threshold and ratio, plus a knee
                        // shared across sections through SharedDynamicsItem.
                        dynamPrefix = compPrefix + @"DeEsserSubPage.";
                        var compOptionFunctionList9 = new ItemDescriptor[3];
                        compOptionFunctionList9[0] = Item(dynamPrefix + @"DeEsserThreshold",
                            AllDynamicsSections[index].ToString() + "DeEsserThreshold",
                            pathHeader
                            );
                        compOptionFunctionList9[1] = Item(dynamPrefix + @"DeEsserRatio",
                            AllDynamicsSections[index].ToString() + "DeEsserRatio",
                            pathHeader
                            );
                        compOptionFunctionList9[2] = SharedDynamicsItem(dynamPrefix + "DeEsserKnee",
                            "DynamicsDeEsserKnee"
                            );
                        var dynamPage9OptionFunctionList = compOptionFunctionList9;

                        // De-esser-filter sub-page, 2 items, both per section. It is the only
                        // sub-page without timing controls.
                        dynamPrefix = compPrefix + @"DeEsserFilterSubPage.";
                        var compOptionFunctionList10 = new ItemDescriptor[2];
                        compOptionFunctionList10[0] = Item(dynamPrefix + @"DeEsserFilterFrequency",
                            AllDynamicsSections[index].ToString() + "DeEsserFilterFreq",
                            pathHeader
                            );
                        compOptionFunctionList10[1] = Item(dynamPrefix + @"DeEsserFilterBandwidth",
                            AllDynamicsSections[index].ToString() + "DeEsserFilterBandwidth",
                            pathHeader
                            );
                        var dynamPage10OptionFunctionList = compOptionFunctionList10;

                        // The ten sub-pages are named "BayParamSubPage.S." plus the page kind.
                        // They are added in a fixed order (compressor, compressor filter, limiter,
                        // limiter filter, the four gate pages, de-esser, de-esser filter), and
                        // that order becomes the children order.
                        string subDynamPrefix06 = "BayParamSubPage." + AllDynamicsSections[index].ToString() + ".";
                        var compOptionFunctionList11 = new ItemDescriptor[10];
                        compOptionFunctionList11[0] = Page(subDynamPrefix06 + "Compressor",
                            currentCaption,
                            dynamPage1OptionFunctionList);
                        compOptionFunctionList11[1] = Page(subDynamPrefix06 + "CompressorFilter",
                            currentCaption,
                            dynamPage2OptionFunctionList);
                        compOptionFunctionList11[2] = Page(subDynamPrefix06 + "Limiter",
                            currentCaption,
                            dynamPage3OptionFunctionList);
                        compOptionFunctionList11[3] = Page(subDynamPrefix06 + "LimiterFilter",
                            currentCaption,
                            dynamPage4OptionFunctionList);
                        compOptionFunctionList11[4] = Page(subDynamPrefix06 + "GateCompressor",
                            currentCaption,
                            dynamPage5OptionFunctionList);
                        compOptionFunctionList11[5] = Page(subDynamPrefix06 + "GateCompressorFilter",
                            currentCaption,
                            dynamPage6OptionFunctionList);
                        compOptionFunctionList11[6] = Page(subDynamPrefix06 + "GateLimiter",
                            currentCaption,
                            dynamPage7OptionFunctionList);
                        compOptionFunctionList11[7] = Page(subDynamPrefix06 + "GateLimiterFilter",
                            currentCaption,
                            dynamPage8OptionFunctionList);
                        compOptionFunctionList11[8] = Page(subDynamPrefix06 + "DeEsser",
                            currentCaption,
                            dynamPage9OptionFunctionList);
                        compOptionFunctionList11[9] = Page(subDynamPrefix06 + "DeEsserFilter",
                            currentCaption,
                            dynamPage10OptionFunctionList);
                        var dynamSubPageList = compOptionFunctionList11;

                        // A single page "BayParamPage.S", captioned with currentCaption, wraps the
                        // ten sub-pages. The section's group gets that one page.
                        string dynamPagePrefix = "BayParamPage." + AllDynamicsSections[index].ToString();
                        var compOptionFunctionList12 = new ItemDescriptor[1];
                        compOptionFunctionList12[0] = Page(dynamPagePrefix,
                            currentCaption,
                            dynamSubPageList);
                        var dynamPageList = compOptionFunctionList12;

                        // The page tree for section index goes into the group created at the same
                        // index, so AllDynamicsSections order links each group to its pages.
                        ResolveActivity(dynamSectionGroups[index],
                            dynamPageList
                            );
                    }
                else
                {
                    // Without dynamics, only the groups at indices 0 and 1 receive activeNames
                    // with null keywords. No group gets any page.
                    dynamSectionGroups[0].AddFunctionGroup(activeNames, null);
                    dynamSectionGroups[1].AddFunctionGroup(activeNames, null);
                }

                // The pan group is resolved with one page, one sub-page and twelve items when the
                // regularity has pan; otherwise it gets activeNames.
                var panSectionGroup = new FunctionGroup(
                    spec.ToFunctionGroupId(PanSectionGroupName)
                    );
                if (PathRegularityConfig.HasPan(regular))
                {
                    // Twelve pan items, each bound to a function of the same kind and captioned
                    // with pathHeader. Their paths all start with "BayParamItem.Panner.".
                    var panOptionFunctionList = new[]
                    {
                    Item("BayParamItem.Panner.LeftRight",
                        "PanLeftRight",
                        pathHeader),
                    Item("BayParamItem.Panner.Width",
                        "PanWidth",
                        pathHeader),
                    Item("BayParamItem.Panner.Divergence",
                        "PanDivergence",
                        pathHeader),
                    Item("BayParamItem.Panner.FrontRear",
                        "PanFrontRear",
                        pathHeader),
                    Item("BayParamItem.Panner.Depth",
                        "PanDepth",
                        pathHeader),
                    Item("BayParamItem.Panner.FrontRearDivergence",
                        "PanFrontRearDivergence",
                        pathHeader),
                    Item("BayParamItem.Panner.LFE",
                        "PanLFEGain",
                        pathHeader),
                    Item("BayParamItem.Panner.BottomTop",
                        "PanBottomTop",
                        pathHeader),
                    Item("BayParamItem.Panner.Height",
                        "PanHeight",
                        pathHeader),
                    Item("BayParamItem.Panner.PanThetaAngle",
                        "PanThetaAngle",
                        pathHeader),
                    Item("BayParamItem.Panner.PanThetaSpread",
                        "PanThetaSpread",
                        pathHeader),
                    Item("BayParamItem.Panner.PanThetaWidth",
                        "PanThetaWidth",
                        pathHeader)
                    };
                    // The sub-page and page both have null captions and each wrap a single child,
                    // giving the depth of three used by the other sections.
                    var panSubPageList = new ItemDescriptor[]
                    {
                    Page("BayParamSubPage.Panner",
                        null,
                        panOptionFunctionList)};
                    var panPageList = new ItemDescriptor[]
                    {
                    Page("BayParamPage.Panner",
                        null,
                        panSubPageList)
                    };

                    ResolveActivity(panSectionGroup,
                        panPageList
                        );
                }
                else
                    panSectionGroup.AddFunctionGroup(activeNames, null);

                // The input group collects one list of items. Each capability adds either a real
                // item or an UnavailableInputItem at the same path, so the list's order and length
                // do not depend on the regularity.
                var inputSectionGroup = new FunctionGroup(
                    spec.ToFunctionGroupId(InputSectionGroupName)
                    );
                var allInputFunctions = new List<ItemDescriptor>();
                // Single trim comes first. Without it, the slot still exists at
                // "BayParamItem.Input.Trim" as a Global "No Function" placeholder.
                if (PathRegularityConfig.HasSingleTrim(regular))
                    allInputFunctions.Add(
                        Item("BayParamItem.Input.Trim",
                            "Trim",
                            pathHeader)
                            );
                else
                    allInputFunctions.Add(
                        UnavailableInputItem("BayParamItem.Input.Trim")
                            );

                // Format-aware trims add seven items for each of the two formats, fourteen in all,
                // grouped by format: all A items, then all B items.
                if (PathRegularityConfig.HasFormatAwareInputTrim(regular))
                {
                    // Paths join the format letter directly, while function names put a space
                    // before it. For format A, the path "BayParamItem.Input.FrontLeftRightTrimA"
                    // binds to the function "FrontLeftRightTrim A".
                    foreach (string aFormat in new[] { @"A", @"B" })
                    {
                        allInputFunctions.Add(
                        Item("BayParamItem.Input.FrontLeftRightTrim" + aFormat,
                            "FrontLeftRightTrim" + @" " + aFormat,
                            pathHeader)
                            );
                        allInputFunctions.Add(
                        Item("BayParamItem.Input.FrontCentreTrim" + aFormat,
                            "FrontCentreTrim" + @" " + aFormat,
                            pathHeader)
                            );
                        allInputFunctions.Add(
                        Item("BayParamItem.Input.RearTrim" + aFormat,
                            "RearTrim" + @" " + aFormat,
                            pathHeader)
                            );
                        allInputFunctions.Add(
                        Item("BayParamItem.Input.LFETrim" + aFormat,
                            "LFETrim" + @" " + aFormat,
                            pathHeader)
                            );
                        allInputFunctions.Add(
                        Item("BayParamItem.Input.SideTrim" + aFormat,
                            "SideTrim" + @" " + aFormat,
                            pathHeader)
                            );
                        allInputFunctions.Add(
                        Item("BayParamItem.Input.TopFrontTrim" + aFormat,
                            "TopFrontTrim" + @" " + aFormat,
                            pathHeader)
                            );
                        allInputFunctions.Add(
                        Item("BayParamItem.Input.TopRearTrim" + aFormat,
                            "TopRearTrim" + @" " + aFormat,
                            pathHeader)
                            );
                    }
                }
                else
                    foreach (string aFormat in new[] { @"A", @"B" })
                    {
                        allInputFunctions.Add(
                            UnavailableInputItem("BayParamItem.Input.FrontLeftRightTrim" + aFormat)
                                );
                        allInputFunctions.Add(
                            UnavailableInputItem("BayParamItem.Input.FrontCentreTrim" + aFormat)
                                );
                        allInputFunctions.Add(
                            UnavailableInputItem("BayParamItem.Input.RearTrim" + aFormat)
                                );
                        allInputFunctions.Add(
                            UnavailableInputItem("BayParamItem.Input.LFETrim" + aFormat)
                                );
                        allInputFunctions.Add(
                            UnavailableInputItem("BayParamItem.Input.SideTrim" + aFormat)
                                );
                        allInputFunctions.Add(
                            UnavailableInputItem("BayParamItem.Input.TopFrontTrim" + aFormat)
                                );
                        allInputFunctions.Add(
                            UnavailableInputItem("BayParamItem.Input.TopRearTrim" + aFormat)
                                );
                    }

                // Input gain adds one slot after the fourteen format trims. It becomes a
                // placeholder when the regularity has no standard input.
                if (PathRegularityConfig.HasStandardInput(regular))
                    allInputFunctions.Add(
                        Item("BayParamItem.Input.Gain",
                            "Gain",
                            pathHeader)
                            );
                else
                    allInputFunctions.Add(
                        UnavailableInputItem("BayParamItem.Input.Gain")
                            );

                // Balance adds one item per format, named "Balance A" and "Balance B" with paths
                // ending in BalanceA and BalanceB, or two placeholders at those paths.
                if (PathRegularityConfig.HasStereoInputFunctions(regular))
                {
                    foreach (string aFormat in new[] { @"A", @"B" })
                    {
                        allInputFunctions.Add(
                            Item("BayParamItem.Input.Balance" + aFormat,
                                "Balance" + @" " + aFormat,
                                pathHeader)
                                );
                    }
                }
                else
                    foreach (string aFormat in new[] { @"A", @"B" })
                        allInputFunctions.Add(
                            UnavailableInputItem("BayParamItem.Input.Balance" + aFormat)
                                );

                // Output level and talkback inject dim each add one more slot. That brings the
                // list to twenty entries: 1 trim, 14 format trims, 1 gain, 2 balance, 1 output
                // level, 1 talkback.
                if (PathRegularityConfig.HasConfigurableDirectOut(regular))
                    allInputFunctions.Add(
                        Item("BayParamItem.Input.OutputLevel",
                            "OutputLevel",
                            pathHeader)
                            );
                else
                    allInputFunctions.Add(
                        UnavailableInputItem("BayParamItem.Input.OutputLevel")
                            );

                if (PathRegularityConfig.HasToneIdTbInject(regular))
                    allInputFunctions.Add(
                        Item("BayParamItem.Input.TalkbackInjectDim",
                            "TalkbackInjectDim",
                            pathHeader)
                            );
                else
                    allInputFunctions.Add(
                        UnavailableInputItem("BayParamItem.Input.TalkbackInjectDim")
                            );

                // A non-empty list becomes the children of the "BayParamSubPage.Input" sub-page
                // under "BayParamPage.Input". The empty case falls back to activeNames as the
                // other sections do.
                if (allInputFunctions.Any())
                {
                    var inputOptionSubPageList = new ItemDescriptor[]
                    {
                    Page("BayParamSubPage.Input",
                        null,
                        allInputFunctions.ToArray())};
                    var inputOptionPageList = new ItemDescriptor[]
                    {
                    Page("BayParamPage.Input",
                        null,
                        inputOptionSubPageList)
                    };
                    ResolveActivity(inputSectionGroup,
                        inputOptionPageList
                        );
                }
                else
                    inputSectionGroup.AddFunctionGroup(
                        activeNames, null
                        );

                // Five bus types each get their own section group, built in this order.
                var validBusTypes = new[]
                {
                    AssignerRegularity.Master,
                    AssignerRegularity.TrackBus,
                    AssignerRegularity.Stem,
                    AssignerRegularity.Aux,
                    AssignerRegularity.MixMinus
                };

                foreach (var busType in validBusTypes)
                {
                    // The group name is SectionGroupNameStub plus the bus type's text, the same
                    // scheme as the dynamics groups.
                    var busSectionGroup = new FunctionGroup(
                        spec.ToFunctionGroupId(SectionGroupNameStub + busType.ToString())
                        );
                    var optionFunctionList = new List<ItemDescriptor>();
                    // The sub-page prefix repeats the bus type's text twice. For a type whose text
                    // is T, it is "BayParamSubPage.T.T", and every item path in this bus section
                    // extends it, such as "BayParamSubPage.T.T.Gain".
                    string subPagePrefixName =
                        @"BayParamSubPage." + busType.ToString() + @"." + busType.ToString();

                    // isBackfeed depends on both the path regularity and the bus type. The four
                    // level and pan flags depend only on the bus type, and every item below
                    // requires isBackfeed.
                    bool isBackfeed = PathRegularityConfig.RoutesToBusRegularity(regular, busType);
                    bool hasPerBusGain = PathRegularityConfig.HasPerBusLevelAsBusRoutingDest(busType);
                    bool hasPerBusTypeGain = PathRegularityConfig.HasPerBusTypeLevelAsBusRoutingDest(busType);
                    bool hasPerBusPan = PathRegularityConfig.HasPerBusPanAsBusRoutingDest(busType);
                    bool hasPerBusTypePan = PathRegularityConfig.HasPerBusTypePanAsBusRoutingDest(busType);

                    // Picks the paging function that matches the bus type, checking aux,
                    // mix-minus, track bus, stem and master in that order. It is used by the
                    // per-bus gain item and, when per-bus pan applies, by the pan items.
                    PagingFunction busPagingFunction =
                        PathRegularityConfig.IsAux(busType) ? GroupSharedFunctions.AuxSinglePagingFunction
                        : PathRegularityConfig.IsMixMinus(busType) ? GroupSharedFunctions.MixMinusSinglePagingFunction
                        : PathRegularityConfig.IsTrackBus(busType) ? GroupSharedFunctions.TrackBusSinglePagingFunction
                        : PathRegularityConfig.IsStem(busType) ? GroupSharedFunctions.StemSinglePagingFunction
                        : PathRegularityConfig.IsMaster(busType) ? GroupSharedFunctions.MasterSinglePagingFunction
                        : null;
                    // A bus type with no matching paging function raises an assertion and is
                    // skipped with continue. Its group then gets neither a page tree nor
                    // activeNames.
                    if (busPagingFunction == null)
                    {
                        PriroraAssert.Assert(false, "BayParam needs support for a new type of Bus Section");
                        continue;
                    }

                    // The backfeed gain entry appears only when the path routes to this bus type
                    // and the type is a backfeed bus regularity. Without backfeed control, the
                    // slot still exists but is built with NoFunctionId.
                    if (isBackfeed && PathRegularityConfig.IsBackfeedBusRegularity(busType))
                    {
                        string subPagePrefix = subPagePrefixName + @".BackfeedGain";

                        optionFunctionList.Add(
                            PathRegularityConfig.HasBackfeedControl(regular)
                            ? Item(subPagePrefix,
                                "Backfeed.FaderGain",
                                currentCaption)
                            : new ItemDescriptor(subPagePrefix,
                                GroupBuilder.NoFunctionId,
                                null,
                                currentCaption,
                                null)
                            );
                    }

                    // Per-bus gain takes precedence over per-bus-type gain; at most one gain item
                    // is added. Per-bus uses the plain name "RouteGain" with index -2 and the bus
                    // paging function. Per-bus-type uses T + "RouteGain" with no index and no
                    // paging.
                    if (isBackfeed && hasPerBusGain)
                    {
                        string subPagePrefix = subPagePrefixName + @".Gain";

                        optionFunctionList.Add(Item(subPagePrefix,
                            "RouteGain",
                            currentCaption, -2, busPagingFunction));
                    }
                    else if (isBackfeed && hasPerBusTypeGain)
                    {
                        string subPagePrefix = subPagePrefixName + @".Gain";

                        optionFunctionList.Add(Item(subPagePrefix,
                            busType.ToString() + @"RouteGain",
                            currentCaption));
                    }

                    // Defaults used when per-bus-type pan applies: no paging function and index 0.
                    // Note that 0 is passed as a value, not the null that Item would default to.
                    string routesPanName = @"";
                    int? panOffsetValue = 0;
                    PagingFunction panBusPagingFunction = null;
                    // Per-bus pan keeps the empty name prefix and switches to index -2 with the
                    // bus paging function. Per-bus-type pan instead prefixes the names with the
                    // bus type's text, for example "TPanLeftRight".
                    if (isBackfeed && hasPerBusPan)
                    {
                        panBusPagingFunction = busPagingFunction;
                        panOffsetValue = -2;
                    }
                    else if (isBackfeed && hasPerBusTypePan)
                        routesPanName = busType.ToString() ?? @"";

                    // Six pan items are added, from left-right to LFE. Each path ends in the pan
                    // parameter and each function name is routesPanName plus the parameter, so
                    // both pan modes produce the same path layout.
                    if (isBackfeed && (hasPerBusPan || hasPerBusTypePan))
                    {
                        string subPagePrefix = subPagePrefixName + @".PanLeftRight";

                        optionFunctionList.Add(Item(subPagePrefix,
                            routesPanName + @"PanLeftRight",
                            currentCaption, panOffsetValue, panBusPagingFunction));

                        subPagePrefix = subPagePrefixName + @".PanWidth";

                        optionFunctionList.Add(Item(subPagePrefix,
                            routesPanName + @"PanWidth",
                            currentCaption, panOffsetValue, panBusPagingFunction));

                        subPagePrefix = subPagePrefixName + @".PanDivergence";

                        optionFunctionList.Add(Item(subPagePrefix,
                            routesPanName + @"PanDivergence",
                            currentCaption, panOffsetValue, panBusPagingFunction));

                        subPagePrefix = subPagePrefixName + @".PanFrontRear";

                        optionFunctionList.Add(Item(subPagePrefix,
                            routesPanName + @"PanFrontRear",
                            currentCaption, panOffsetValue, panBusPagingFunction));

                        subPagePrefix = subPagePrefixName + @".PanDepth";

                        optionFunctionList.Add(Item(subPagePrefix,
                            routesPanName + @"PanDepth",
                            currentCaption, panOffsetValue, panBusPagingFunction));

                        subPagePrefix = subPagePrefixName + @".PanLFE";

                        optionFunctionList.Add(Item(subPagePrefix,
                            routesPanName + @"PanLFEGain",
                            currentCaption, panOffsetValue, panBusPagingFunction));
                    }

                    // Only bus sections with at least one item get a page tree. It is built as
                    // container page, then "BayParamPage.T.T", then items; a section with no items
                    // gets activeNames.
                    if (optionFunctionList.Any())
                    {
                        ResolveActivity(busSectionGroup, new[]
                        {
                            Page(SectionGroupNameStub + busType.ToString() + @".Container", null, new[]
                            {
                                Page(@"BayParamPage." + busType.ToString() + @"." + busType.ToString(),
                                    null,
                                    optionFunctionList.ToArray())
                            })
                        });
                    }
                    else
                        busSectionGroup.AddFunctionGroup(activeNames, null);
                }

                // The insert group is always filled with EffectsParamsGroups.NoTypeFunctionGroup
                // and parentKeywords, whatever the regularity, and gets no pages here.
                var insertSectionGroup = new FunctionGroup(
                    spec.ToFunctionGroupId(InsertSectionGroupName)
                    );

                insertSectionGroup.AddFunctionGroup(
                    EffectsParamsGroups.NoTypeFunctionGroup,
                    parentKeywords
                    );
                // The Eyeconix group gets only activeNames with null keywords for every specifier,
                // with no capability check and no pages.
                var eyeconixGroup = new FunctionGroup(spec.ToFunctionGroupId(EyeconixSectionGroupName));
                eyeconixGroup.AddFunctionGroup(activeNames, null);
            }
        }
    }
}
