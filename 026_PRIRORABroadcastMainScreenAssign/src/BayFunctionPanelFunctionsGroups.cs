/*
 * Builds the bay function panel layout as a tree of function groups. For each group specifier of
 * every layerable path regularity it builds one set of section groups, and the page groups built
 * here hold sixteen strip slots, with a shared blank group padding any slot whose feature the path
 * lacks. The helper step creates bus paging functions and keeps them in a per-instance dictionary
 * that the routing pages read, so that step has to run before the function-group step reaches
 * routing. The selection step sets up LED-driven swapping between the A/B input pages and a radio
 * group that switches the automix slot between a weight strip and per-group depth strips. Id
 * strings are the links between these steps: the selectors name exactly the page and strip ids
 * that the path loop builds.
 */
namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DisplayUtils;
    using PRIRORA.AssignerGroups;
    using PRIRORA.FrontPanel.Shared;
    using PRIRORA.GraphicsAssignerLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Utils;
    using UIConfig;

    /// <summary>
    /// Panel builder that fills in the three build hooks of DetailsFPFunctionsGroupBuilder. Its
    /// only per-instance state is the bus paging dictionary; everything else is static label tables
    /// and one shared blank group.
    /// </summary>
    public class BayFunctionPanelFunctionsGroups : DetailsFPFunctionsGroupBuilder
    {
        /// <summary>
        /// Prefix of the top-level group id made once per specifier, combined with the specifier
        /// through ToFunctionGroupId.
        /// </summary>
        public const string TopLevelGroupName = "BayFPFunctions.Path";
        private const int commonTwoPageSelectButton = 2;
        /// <summary>
        /// BuildBusPagingFunctions fills this with one paging function per routing bus regularity,
        /// and the routing part of BuildPathFunctionGroups reads it with the indexer. The indexer
        /// throws KeyNotFoundException for a missing key, so the helper step must fill the
        /// dictionary on this instance before the routing pages are built.
        /// </summary>
        private readonly Dictionary<AssignerRegularity, PagingFunction> busPagingFunctions = new Dictionary<AssignerRegularity, PagingFunction>();
        /// <summary>
        /// One static blank group, sized by UISizes.FunctionPanelGroupSize, is appended into every
        /// empty slot of the pages built here. The same instance appears many times in a page, so
        /// only a blank's position tells which slot it fills.
        /// </summary>
        private static readonly FunctionGroup noFunctionGroup = GroupBuilder.GetNoFunctionGroup(UISizes.FunctionPanelGroupSize);
        /// <summary>
        /// Bus regularities that each get a routing section per specifier and a paging function.
        /// This order sets the order in which both are created. Each entry needs a paging function
        /// in busPagingFunctions, because the routing loop looks one up for every entry without
        /// checking first.
        /// </summary>
        private static readonly AssignerRegularity[] routingBusRegularities =
            new AssignerRegularity[]
            {
                AssignerRegularity.Aux,
                AssignerRegularity.Stem,
                AssignerRegularity.Master,
                AssignerRegularity.MixMinus,
                AssignerRegularity.TrackBus,
            };
        /// <summary>
        /// These label tables are indexed by dynamics unit number minus one (0 or 1). Each holds
        /// exactly two entries to match the two-unit loop in BuildPathFunctionGroups, so a third
        /// unit would need a third entry in every table.
        /// </summary>
        private static readonly string[] dynamicsNames = new[] { "Dynamics 1", "Dynamics 2" };
        private static readonly string[] compNames = new[] { "Comp 1", "Comp 2" };
        private static readonly string[] limiterNames = new[] { "Limiter 1", "Limiter 2" };
        private static readonly string[] limiterFilterNames = new[] { "Limiter 1 Filter", "Limiter 2 Filter" };
        private static readonly string[] compFilterNames = new[] { "Comp 1 Filter", "Comp 2 Filter" };
        private static readonly string[] gateNames = new[] { "Gate 1", "Gate 2" };
        private static readonly string[] gateFilterNames = new[] { "Gate 1 Filter", "Gate 2 Filter" };
        private static readonly string[] deEsserNames = new[] { "DeEsser 1", "DeEsser 2" };
        private static readonly string[] deEsserFilterNames = new[] { "DeEsser1 Filter", "DeEsser2 Filter" };

        /// <summary>
        /// Leaves the control-group step empty and does not call the base version.
        /// </summary>
        protected override void BuildControlGroups()
        {
        }

        /// <summary>
        /// Runs the base step first, then the per-path sections, then the automix depth strips that
        /// BuildAutomixSelection later names by id.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            base.BuildFunctionGroups();
            this.BuildPathFunctionGroups();
            this.BuildAutomixDepthFunctionGroups();
        }

        /// <summary>
        /// Both selectors find their target pages and strips by id strings that match the ids built
        /// in BuildPathFunctionGroups and BuildAutomixDepthFunctionGroups. Renaming an id on one
        /// side breaks the link silently.
        /// </summary>
        protected override void BuildSelectionFunctions()
        {
            this.BuildInputPageSwapper();
            this.BuildAutomixSelection();
        }

        /// <summary>
        /// Creates the bus paging functions that the routing pages look up in busPagingFunctions.
        /// </summary>
        protected override void BuildHelperFunctions()
        {
            this.BuildBusPagingFunctions();
        }

        /// <summary>
        /// Builds one full set of sections for each specifier: fader and grouping, config events,
        /// delay, EQ, two dynamics units, pan, insert, input, and five routing buses. Every page
        /// group built here gets sixteen entries appended in slot order. noFunctionGroup fills any
        /// slot the path regularity does not support, so the number at the end of each strip id
        /// matches the slot it lands in. Every feature check is a PathRegularityConfig query on the
        /// specifier's regularity.
        /// </summary>
        private void BuildPathFunctionGroups()
        {
            // SelectMany flattens every layerable path regularity into its group specifiers. A
            // regularity with several specifiers therefore gets several independent copies of the
            // whole layout, kept apart by ToFunctionGroupId.
            foreach (FunctionGroupSpecifier _specifier in PathRegularityConfig.AllLayerablePathRegularities.SelectMany(pathRegularity => GroupBuilder.GetFunctionGroupSpecifiers(pathRegularity)))
            {
                AssignerRegularity regularity = _specifier.Regularity;

                // The top-level group holds the base class's blank section id under the child name
                // Section. Nothing here keeps a reference to the group it creates.
                new FunctionGroup(_specifier.ToFunctionGroupId(TopLevelGroupName))
                    .AddFunctionGroup(DetailsFPFunctionsGroupBuilder.BayBlankFPSectionFunctionGroup.Id, "Section");

                // Fader and grouping section with a single page. Its slots are: 1–2 blank, 3 VCA,
                // 4 blank, 5 mute group, 6–7 blank, 8 fader, 9 automix weight, 10 blank, 11 second
                // fader, 12–16 AFV timing and levels.
                FunctionGroup fpSectionAvoidGroup = new FunctionGroup(_specifier.ToFunctionGroupId("BayFPSection.FaderMGVCA"));
                FunctionGroup fpPageAvoidGroup = new FunctionGroup(_specifier.ToFunctionGroupId("BayFPPage.FaderMGVCA"));

                fpSectionAvoidGroup.AddFunctionGroup(fpPageAvoidGroup);
                fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);
                fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);

                // VCA grouping uses the path label id as its display label and pages through the
                // shared VCA paging function. Without VCA control, slot 3 is blank.
                if (PathRegularityConfig.ControlledByVcas(regularity))
                {
                    fpPageAvoidGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.FaderMGVCA.3"), new NetworkFunctionId("PathLabel", AssignerRegularity.Unknown, -1, 0, AssignerFunctionLocation.FunctionPanelDisplayed), "FaderGrouping", null, null, -1, AssignerFunctionLocation.FunctionPanelDisplayed, null, GroupSharedFunctions.VcaSinglePagingFunction, null));
                }
                else
                {
                    fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);
                }

                fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);

                // Mute grouping at slot 5 is labelled by a mute-group index format id and pages
                // through the shared mute-group paging function. Without mute-group control, slot
                // 5 is blank.
                if (PathRegularityConfig.ControlledByMuteGroups(regularity))
                {
                    fpPageAvoidGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.FaderMGVCA.5"), new NetworkFunctionId("MGLabelledIndexFormat", AssignerRegularity.NonIdCsNamed, 0, -1, AssignerFunctionLocation.FunctionPanel), "MuteGrouping", null, null, -1, AssignerFunctionLocation.FunctionPanelDisplayed, null, GroupSharedFunctions.MuteGroupSinglePagingFunction, null));
                }
                else
                {
                    fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);
                }

                fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);
                fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);

                // The fader encoder at slot 8 gets BackstopPFL as an extra function name only when
                // the regularity has AFL/PFL; otherwise that argument is null.
                fpPageAvoidGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.FaderMGVCA.8"), "Fader", "FaderGain", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, PathRegularityConfig.HasAflPfl(regularity) ? "BackstopPFL" : null, null, null));

                // The weight strip is added under the child name QC9. BuildAutomixSelection
                // targets that child to switch slot 9 between this strip and the automix depth
                // strips.
                if (PathRegularityConfig.HasAutoMix(regularity))
                {
                    fpPageAvoidGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.FaderMGVCA.9.Weight"), "Automix", "AutoMixMemberWeight", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null), "QC9");
                }
                else
                {
                    fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);
                }

                fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);

                // The second fader gain takes slot 11, after the blank at 10.
                if (PathRegularityConfig.HasSecondFader(regularity))
                {
                    fpPageAvoidGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.FaderMGVCA.11"), "2nd Gain", "FaderGain2", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                }
                else
                {
                    fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);
                }

                // The five AFV encoders fill slots 12–16 together, or five blanks take their
                // place, so either branch ends the page at slot 16.
                if (PathRegularityConfig.ControlledByAfv(regularity))
                {
                    fpPageAvoidGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.FaderMGVCA.12"), "AFV", "AFVRiseTime", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                    fpPageAvoidGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.FaderMGVCA.13"), "AFV", "AFVHoldTime", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                    fpPageAvoidGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.FaderMGVCA.14"), "AFV", "AFVFallTime", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                    fpPageAvoidGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.FaderMGVCA.15"), "AFV", "AFVOnLevel", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                    fpPageAvoidGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.FaderMGVCA.16"), "AFV", "AFVOffLevel", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                }
                else
                {
                    fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);
                    fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);
                    fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);
                    fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);
                    fpPageAvoidGroup.AddFunctionGroup(noFunctionGroup);
                }

                // Config section slots: 1–10 blank, path events 1, 2 and 3 at slots 11, 12 and 14
                // with slot 13 blank, and 15–16 blank.
                FunctionGroup configEyeSectionGroup = new FunctionGroup(_specifier.ToFunctionGroupId("BayFPSection.ConfigEyeconix"));
                FunctionGroup configEyePageGroup = new FunctionGroup(_specifier.ToFunctionGroupId("BayFPPage.ConfigEyeconix"));

                configEyeSectionGroup.AddFunctionGroup(configEyePageGroup);

                configEyePageGroup.AddFunctionGroup(noFunctionGroup);
                configEyePageGroup.AddFunctionGroup(noFunctionGroup);
                configEyePageGroup.AddFunctionGroup(noFunctionGroup);
                configEyePageGroup.AddFunctionGroup(noFunctionGroup);
                configEyePageGroup.AddFunctionGroup(noFunctionGroup);
                configEyePageGroup.AddFunctionGroup(noFunctionGroup);
                configEyePageGroup.AddFunctionGroup(noFunctionGroup);
                configEyePageGroup.AddFunctionGroup(noFunctionGroup);
                configEyePageGroup.AddFunctionGroup(noFunctionGroup);
                configEyePageGroup.AddFunctionGroup(noFunctionGroup);

                // Each event switch passes the specifier's regularity and Regular plus an event
                // number. Event 3 sits at slot 14, not 13.
                if (PathRegularityConfig.HasPathEventControl(_specifier.Regularity))
                {
                    configEyePageGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.ConfigEyeconix.11"), "Events", "PathEvent", regularity, _specifier.Regular, 1, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null));
                    configEyePageGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.ConfigEyeconix.12"), "Events", "PathEvent", regularity, _specifier.Regular, 2, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null));
                    configEyePageGroup.AddFunctionGroup(noFunctionGroup);
                    configEyePageGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.ConfigEyeconix.14"), "Events", "PathEvent", regularity, _specifier.Regular, 3, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null));
                }
                else
                {
                    // Four blanks replace slots 11–14 so the two trailing blanks still land at 15
                    // and 16.
                    for (int _row = 11; _row <= 14; ++_row)
                    {
                        configEyePageGroup.AddFunctionGroup(noFunctionGroup);
                    }
                }

                configEyePageGroup.AddFunctionGroup(noFunctionGroup);
                configEyePageGroup.AddFunctionGroup(noFunctionGroup);

                // Delay section laid out like the config section: ten blanks, delay controls at
                // 11–14, and blanks at 15–16.
                FunctionGroup configDelaySectionGroup = new FunctionGroup(_specifier.ToFunctionGroupId("BayFPSection.ConfigDelay"));
                FunctionGroup configDelayPageGroup = new FunctionGroup(_specifier.ToFunctionGroupId("BayFPPage.ConfigDelay"));

                configDelaySectionGroup.AddFunctionGroup(configDelayPageGroup);

                configDelayPageGroup.AddFunctionGroup(noFunctionGroup);
                configDelayPageGroup.AddFunctionGroup(noFunctionGroup);
                configDelayPageGroup.AddFunctionGroup(noFunctionGroup);
                configDelayPageGroup.AddFunctionGroup(noFunctionGroup);
                configDelayPageGroup.AddFunctionGroup(noFunctionGroup);
                configDelayPageGroup.AddFunctionGroup(noFunctionGroup);
                configDelayPageGroup.AddFunctionGroup(noFunctionGroup);
                configDelayPageGroup.AddFunctionGroup(noFunctionGroup);
                configDelayPageGroup.AddFunctionGroup(noFunctionGroup);
                configDelayPageGroup.AddFunctionGroup(noFunctionGroup);

                // Slot 11 steps the delay down and slot 12 steps it up; 13 is the delay encoder
                // and 14 the delay-in switch.
                if (PathRegularityConfig.HasDelay(_specifier.Regularity))
                {
                    configDelayPageGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.ConfigDelay.11"), "Delay", "DelayDec", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null));
                    configDelayPageGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.ConfigDelay.12"), "Delay", "DelayInc", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null));
                    configDelayPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.ConfigDelay.13"), "Delay", "Delay", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                    // Regularities with block activate use the function name with /Activate
                    // appended, for example DelayIn/Activate instead of DelayIn. The EQ block and
                    // the dynamics pages apply the same rule to their in switches.
                    string _BlockActivate = PathRegularityConfig.HasBlockActivate(regularity) ? "/Activate" : string.Empty;
                    configDelayPageGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.ConfigDelay.14"), "Delay", "DelayIn" + _BlockActivate, null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null));
                }
                else
                {
                    for (int _row = 11; _row <= 14; ++_row)
                    {
                        configDelayPageGroup.AddFunctionGroup(noFunctionGroup);
                    }
                }

                configDelayPageGroup.AddFunctionGroup(noFunctionGroup);
                configDelayPageGroup.AddFunctionGroup(noFunctionGroup);

                // Without EQ the section gets the shared blank page from the base class, so no
                // BayFPPage.EQ id is created for that specifier.
                FunctionGroup eqSectionGroup = new FunctionGroup(_specifier.ToFunctionGroupId("BayFPSection.EQ"));

                if (!PathRegularityConfig.HasEQ(_specifier.Regularity))
                {
                    eqSectionGroup.AddFunctionGroup(DetailsFPFunctionsGroupBuilder.BayBlankFPPageFunctionGroup);
                }
                else
                {
                    FunctionGroup eqPageGroup = new FunctionGroup(_specifier.ToFunctionGroupId("BayFPPage.EQ"));

                    eqSectionGroup.AddFunctionGroup(eqPageGroup);
                    // The suffix goes on the filter-in and EQ-in switch names, for example
                    // FilterIn/Activate.
                    string _BlockActivate = PathRegularityConfig.HasBlockActivate(regularity) ? "/Activate" : string.Empty;

                    // Slots 1–4 are filter in, filter frequency index 1, filter frequency index 2,
                    // and EQ in. The four EQ bands then take three slots each.
                    eqPageGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.EQ.1"), "Filters", "FilterIn" + _BlockActivate, null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null));
                    eqPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.EQ.2"), "Filters", "FilterFreq", null, null, 1, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                    eqPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.EQ.3"), "Filters", "FilterFreq", null, null, 2, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                    eqPageGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.EQ.4"), "EQ", "EQIn" + _BlockActivate, null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null));

                    for (int _eq = 1; _eq <= 4; ++_eq)
                    {
                        // First slot of each band: band 1 → 5, band 2 → 8, band 3 → 11, band 4 →
                        // 14. For band 3, the frequency, Q and gain strips are EQ.11, EQ.12 and
                        // EQ.13; band 4 ends at slot 16.
                        int _base = 5 + ((_eq - 1) * 3);

                        eqPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.EQ." + _base), "EQ", "EQFreq", null, null, _eq, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                        eqPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.EQ." + (_base + 1)), "EQ", "EQQ", null, null, _eq, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                        eqPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.EQ." + (_base + 2)), "EQ", "EQGain", null, null, _eq, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                    }
                }

                // Two dynamics units. Each unit's section gets its pages when the regularity has
                // dynamics, otherwise the base blank page. The index plus one appears in ids and
                // function names: index 1 builds BayFPSection.Dynamics2 and function names that
                // start with Dynamics2.
                for (int _dynamics = 0; _dynamics < 2; ++_dynamics)
                {
                    int _dynamicsPlusOne = _dynamics + 1;
                    FunctionGroup dynamicsSectionGroup = new FunctionGroup(_specifier.ToFunctionGroupId("BayFPSection.Dynamics" + _dynamicsPlusOne));

                    if (PathRegularityConfig.HasDynamics(regularity))
                    {
                        // _common prefixes every unit-specific function name, such as
                        // Dynamics1CompRatio. _fullDynamics below adds Comp or Limiter, giving
                        // names such as Dynamics2LimiterThreshold.
                        string _common = "Dynamics" + _dynamicsPlusOne;
                        string _dynamicsLength = dynamicsNames[_dynamics];
                        string _BlockActivate = PathRegularityConfig.HasBlockActivate(regularity) ? "/Activate" : string.Empty;

                        // Builds a Comp page and a Limiter page for the unit with the same slot
                        // layout: 1 key solo, 2–3 filter, 4 threshold, 5 ratio, 6 knee, 7 cycle, 8
                        // make-up, 9 attack, 10 hold, 11 release, 12 cycle, 13 filter in, 14
                        // lookahead, 15 in, 16 cycle.
                        foreach (bool _limiter in new [] { false, true })
                        {
                            // The comp name labels threshold through release on both pages. The
                            // limiter name is used only at slots 1 and 15 of the Limiter page. The
                            // filter label switches between the comp and limiter filter names.
                            string _compName = compNames[_dynamics];
                            string _limName = limiterNames[_dynamics];
                            string _common2 = _limiter ? "Limiter" : "Comp";
                            string _compLimName = _limiter ? _limName : _compName;
                            string _filter = _limiter ? limiterFilterNames[_dynamics] : compFilterNames[_dynamics];
                            string _fullDynamics = _common + _common2;

                            // For example, unit 2 with _limiter true gives the page id
                            // BayFPPage.Dynamics2.Limiter.
                            FunctionGroup _page = new FunctionGroup(_specifier.ToFunctionGroupId($"BayFPPage.Dynamics{_dynamicsPlusOne}.{_common2}"));

                            // Only the Comp page becomes a child of the section, under the name
                            // Page. The Limiter, gate and de-esser pages built below are created
                            // but not attached to the section in this method.
                            if (!_limiter)
                            {
                                dynamicsSectionGroup.AddFunctionGroup(_page, "Page");
                            }

                            // Each strip id on the page is this prefix plus its slot number, for
                            // example BayFPStrip.Dynamics1.Limiter.9 for the limiter attack.
                            string strip = $"BayFPStrip.Dynamics{_dynamicsPlusOne}.{_common2}";
                            // Every strip on the page receives this select id. The Comp page's id
                            // ends in GateCompressorSubPage and the Limiter page's in
                            // GateLimiterSubPage; for unit 1 the Comp page uses
                            // SelectBayFunctionPanelDyn1GateCompressorSubPage.
                            NetworkFunctionId pageSelectId = new NetworkFunctionId($"SelectBayFunctionPanelDyn{_dynamicsPlusOne}{(_limiter ? "GateLimiterSubPage" : "GateCompressorSubPage")}", AssignerRegularity.System, 0, 0, AssignerFunctionLocation.FunctionPanel);
                            // One cycle strip with an empty label and no function name, placed at
                            // the FunctionPanel location rather than FunctionPanelDisplayed. The
                            // same instance is appended at slots 7, 12 and 16.
                            FunctionGroup cycleGroup = this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.CycleGate"), string.Empty, null, null, null, null, AssignerFunctionLocation.FunctionPanel, pageSelectId);

                            // Slots 1 and 15 are switch-plus-encoder strips; the other function
                            // strips here are encoders only.
                            _page.AddFunctionGroup(this.CreateStripTopSwitchAndEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.1"), _compLimName, _common + "CompMomentaryKeySolo", null, null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.2"), _filter, _fullDynamics + "FilterFreq", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.3"), _filter, _fullDynamics + "FilterBandwidth", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.4"), _compName, _fullDynamics + "Threshold", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            // On the Limiter page, ratio, knee, attack, hold and lookahead use the
                            // shared DynamicsLimiter function names with regularity
                            // DynamicsLimiter and index 0 instead of the unit-prefixed comp names.
                            // Threshold, make-up, release and the filter strips still use the
                            // unit-prefixed Limiter names.
                            _page.AddFunctionGroup(_limiter ? this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.5"), _compName, "DynamicsLimiterRatio", AssignerRegularity.DynamicsLimiter, 0, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId) : this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.5"), _compName, _common + "CompRatio", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(_limiter ? this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.6"), _compName, "DynamicsLimiterKnee", AssignerRegularity.DynamicsLimiter, 0, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId) : this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.6"), _compName, _common + "CompKnee", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(cycleGroup);
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.8"), _compName, _fullDynamics + "MakeUp", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(_limiter ? this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.9"), _compName, "DynamicsLimiterAttack", AssignerRegularity.DynamicsLimiter, 0, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId) : this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.9"), _compName, _common + "CompAttack", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(_limiter ? this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.10"), _compName, "DynamicsLimiterHold", AssignerRegularity.DynamicsLimiter, 0, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId) : this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.10"), _compName, _common + "CompHold", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.11"), _compName, _fullDynamics + "Release", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(cycleGroup);
                            _page.AddFunctionGroup(this.CreateStripTopSwitchAndEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.13"), _filter, _fullDynamics + "FilterIn", null, null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            // Lookahead is labelled with the unit name, Dynamics 1 or Dynamics 2,
                            // on both pages.
                            _page.AddFunctionGroup(_limiter ? this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.14"), _dynamicsLength, "DynamicsLimiterLookaheadDelay", AssignerRegularity.DynamicsLimiter, 0, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId) : this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.14"), _dynamicsLength, _common + "LookaheadDelay", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            // The in switch name also takes the block-activate suffix, for example
                            // Dynamics1CompIn/Activate.
                            _page.AddFunctionGroup(this.CreateStripTopSwitchAndEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.15"), _compLimName, _common + "CompIn" + _BlockActivate, null, null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(cycleGroup);
                        }

                        // Builds the Gate and GateLimiter pages. Their strips are identical apart
                        // from their ids and select id: 1 key solo, 2–3 filter, 4 threshold, 5
                        // range, 6 knee, 7–8 cycle, 9 attack, 10 hold, 11 release, 12 cycle, 13
                        // filter in, 14 lookahead, 15 gate in, 16 cycle.
                        foreach (bool _limiter in new [] { false, true })
                        {
                            FunctionGroup _page = new FunctionGroup(_specifier.ToFunctionGroupId($"BayFPPage.Dynamics{_dynamicsPlusOne}.{(_limiter ? "GateLimiter" : "Gate")}"));
                            string strip = $"BayFPStrip.Dynamics{_dynamicsPlusOne}.{(_limiter ? "GateLimiter" : "Gate")}";

                            // Mirrors the comp loop's naming: the Gate page carries the id ending
                            // CompressorSubPage and the GateLimiter page the id ending
                            // LimiterSubPage.
                            NetworkFunctionId pageSelectId = new NetworkFunctionId($"SelectBayFunctionPanelDyn{_dynamicsPlusOne}{(_limiter ? "LimiterSubPage" : "CompressorSubPage")}", AssignerRegularity.System, 0, 0, AssignerFunctionLocation.FunctionPanel);
                            FunctionGroup cycleGroup = this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.CycleComp"), string.Empty, null, null, null, null, AssignerFunctionLocation.FunctionPanel, pageSelectId);
                            // Both gate pages use the unit's gate and gate-filter labels, so the
                            // labels are the same on Gate and GateLimiter.
                            string compLimName = gateNames[_dynamics];
                            string filter = gateFilterNames[_dynamics];

                            _page.AddFunctionGroup(this.CreateStripTopSwitchAndEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.1"), compLimName, _common + "GateMomentaryKeySolo", null, null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.2"), filter, _common + "GateFilterFreq", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.3"), filter, _common + "GateFilterBandwidth", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.4"), compLimName, _common + "GateThreshold", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.5"), compLimName, _common + "GateRange", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.6"), compLimName, _common + "GateKnee", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            // Slots 7 and 8 both hold the cycle strip; the gate layout has nothing
                            // at the slot where the comp page puts make-up.
                            _page.AddFunctionGroup(cycleGroup);
                            _page.AddFunctionGroup(cycleGroup);
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.9"), compLimName, _common + "GateAttack", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.10"), compLimName, _common + "GateHold", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.11"), compLimName, _common + "GateRelease", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(cycleGroup);
                            _page.AddFunctionGroup(this.CreateStripTopSwitchAndEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.13"), filter, _common + "GateFilterIn", null, null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.14"), _dynamicsLength, _common + "LookaheadDelay", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(this.CreateStripTopSwitchAndEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip}.15"), compLimName, _common + "GateIn" + _BlockActivate, null, null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, pageSelectId));
                            _page.AddFunctionGroup(cycleGroup);
                        }

                        // De-esser page for the unit: slot 1 blank, 2–3 filter, 4 threshold, 5
                        // ratio, 6 knee, 7–14 blank, 15 de-esser in, 16 blank. Unlike the comp and
                        // gate pages, its strips get a null select id.
                        FunctionGroup _page1 = new FunctionGroup(_specifier.ToFunctionGroupId($"BayFPPage.Dynamics{_dynamicsPlusOne}.DeEsser"));
                        string strip2 = $"BayFPStrip.Dynamics{_dynamicsPlusOne}.DeEsser";

                        {
                            // These nested blocks only limit the scope of the label variables.
                            string _deesser = deEsserNames[_dynamics];
                            {
                                string _deEsserFilter = deEsserFilterNames[_dynamics];
                                {
                                    _page1.AddFunctionGroup(noFunctionGroup);
                                    _page1.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip2}.2"), _deEsserFilter, _common + "DeEsserFilterFreq", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                    _page1.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip2}.3"), _deEsserFilter, _common + "DeEsserFilterBandwidth", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                    _page1.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip2}.4"), _deesser, _common + "DeEsserThreshold", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                    _page1.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip2}.5"), _deesser, _common + "DeEsserRatio", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                    // Knee uses the shared DynamicsDeEsserKnee name with
                                    // regularity DynamicsLimiter and index 0, unlike the
                                    // unit-prefixed names on the other de-esser strips.
                                    _page1.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"{strip2}.6"), _deesser, "DynamicsDeEsserKnee", AssignerRegularity.DynamicsLimiter, 0, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                    _page1.AddFunctionGroup(noFunctionGroup);
                                    _page1.AddFunctionGroup(noFunctionGroup);
                                    _page1.AddFunctionGroup(noFunctionGroup);
                                    _page1.AddFunctionGroup(noFunctionGroup);
                                    _page1.AddFunctionGroup(noFunctionGroup);
                                    _page1.AddFunctionGroup(noFunctionGroup);
                                    _page1.AddFunctionGroup(noFunctionGroup);
                                    _page1.AddFunctionGroup(noFunctionGroup);
                                    // The de-esser in switch is a plain switch strip with no
                                    // encoder and no block-activate suffix.
                                    _page1.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId($"{strip2}.15"), _deesser, _common + "DeEsserIn", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null));
                                    _page1.AddFunctionGroup(noFunctionGroup);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without dynamics, both unit sections get the base blank page.
                        dynamicsSectionGroup.AddFunctionGroup(DetailsFPFunctionsGroupBuilder.BayBlankFPPageFunctionGroup);
                    }
                }

                // The pan section gets its page in every case; only the page contents depend on
                // HasPan.
                FunctionGroup panSectionAvoidGroup = new FunctionGroup(_specifier.ToFunctionGroupId("BayFPSection.Pan"));

                {
                    FunctionGroup panPageGroup = new FunctionGroup(_specifier.ToFunctionGroupId("BayFPPage.Pan"));
                    panSectionAvoidGroup.AddFunctionGroup(panPageGroup);

                    // With a panner, slots 1–2 are blank and 3–14 hold twelve pan encoders.
                    // Without one, all fourteen are blank.
                    if (PathRegularityConfig.HasPan(regularity))
                    {
                        for (int _pageRow = 1; _pageRow <= 2; ++_pageRow)
                        {
                            panPageGroup.AddFunctionGroup(noFunctionGroup);
                        }

                        panPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Pan.3"), "Panner", "PanLeftRight", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                        panPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Pan.4"), "Panner", "PanWidth", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                        panPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Pan.5"), "Panner", "PanDivergence", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                        panPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Pan.6"), "Panner", "PanFrontRear", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                        panPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Pan.7"), "Panner", "PanDepth", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                        panPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Pan.8"), "Panner", "PanFrontRearDivergence", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                        panPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Pan.9"), "Panner", "PanLFEGain", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                        panPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Pan.10"), "Panner", "PanBottomTop", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                        panPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Pan.11"), "Panner", "PanHeight", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                        panPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Pan.12"), "Panner", "PanThetaAngle", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                        panPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Pan.13"), "Panner", "PanThetaSpread", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                        panPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Pan.14"), "Panner", "PanThetaWidth", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null));
                    }
                    else
                    {
                        for (int _row = 1; _row <= 14; ++_row)
                        {
                            panPageGroup.AddFunctionGroup(noFunctionGroup);
                        }
                    }

                    // Both branches leave the page at fourteen entries, so these two blanks end it
                    // at sixteen.
                    for (int _row = 15; _row <= 16; ++_row)
                    {
                        panPageGroup.AddFunctionGroup(noFunctionGroup);
                    }
                }

                // The array holds only A, so this runs once. It builds BayFPSection.InsertA with
                // the page BayFPPage.InsertA.InsertA of sixteen blanks.
                foreach (string _insertVersion in new[] { "A" })
                {
                    FunctionGroup insertSectionGroup = new FunctionGroup(_specifier.ToFunctionGroupId($"BayFPSection.Insert{_insertVersion}"));
                    FunctionGroup insertPageGroup = new FunctionGroup(_specifier.ToFunctionGroupId($"BayFPPage.Insert{_insertVersion}.Insert{_insertVersion}"));

                    insertSectionGroup.AddFunctionGroup(insertPageGroup);

                    for (int _row = 1; _row <= 16; ++_row)
                    {
                        insertPageGroup.AddFunctionGroup(noFunctionGroup);
                    }
                }

                {
                    // Input section. It gets one page per A/B letter and page type, but only the
                    // first letter's Normal page is attached, under the name InputPage that
                    // BuildInputPageSwapper targets.
                    FunctionGroup inputSectionGroup = new FunctionGroup(_specifier.ToFunctionGroupId("BayFPSection.Input"));

                    {
                        // With intercancelling A/B inputs the letters are " A" and " B", leading
                        // space included. Otherwise there is a single empty string, which gives
                        // one set of pages with no letter suffix.
                        string[] _abLetters = PathRegularityConfig.HasIntercancellingABInputs(regularity) ? new[] { " A", " B" } : new[] { string.Empty };

                        // Index 0 is the A letter, or the only, empty letter; only that index
                        // attaches its Normal page to the section.
                        for (int _abLetter = 0; _abLetter < _abLetters.Length; ++_abLetter)
                        {
                            // Normal is added for every letter. Reorder and Trim pages are added
                            // only when the regularity has input reorder or format-aware trim, and
                            // they are built in the order Normal, Reorder, Trim.
                            List<InputPageType> _pageTypes = new List<InputPageType>();

                            _pageTypes.Add(InputPageType.Normal);

                            if (PathRegularityConfig.HasInputReorder(regularity))
                            {
                                _pageTypes.Add(InputPageType.Reorder);
                            }

                            if (PathRegularityConfig.HasFormatAwareInputTrim(regularity))
                            {
                                _pageTypes.Add(InputPageType.Trim);
                            }

                            foreach (InputPageType _pageType in _pageTypes)
                            {
                                string _version = _abLetters[_abLetter];

                                string _suffix;

                                switch (_pageType)
                                {
                                    case InputPageType.Reorder:
                                        _suffix = ".Reorder";
                                        break;
                                    case InputPageType.Trim:
                                        _suffix = ".Trim";
                                        break;
                                    default:
                                        _suffix = string.Empty;
                                        break;
                                }

                                // The page-type suffix goes before the letter: Trim with " B"
                                // gives .Trim B. The page id is then BayFPPage.Input.Input.Trim B,
                                // and strip ids end the same way, as in
                                // BayFPStrip.Input.Input.5.Trim B. Without A/B inputs, the Normal
                                // page id is BayFPPage.Input.Input.
                                _version = _suffix + _version;
                                FunctionGroup twoPageGroup = new FunctionGroup(_specifier.ToFunctionGroupId("BayFPPage.Input.Input" + _version));

                                // Other pages are not attached here; BuildInputPageSwapper names
                                // them by id.
                                if (_abLetter == 0 && _pageType == InputPageType.Normal)
                                {
                                    inputSectionGroup.AddFunctionGroup(twoPageGroup, "InputPage");
                                }

                                // Slots 1–4 are blank on every input page.
                                twoPageGroup.AddFunctionGroup(noFunctionGroup);
                                twoPageGroup.AddFunctionGroup(noFunctionGroup);
                                twoPageGroup.AddFunctionGroup(noFunctionGroup);
                                twoPageGroup.AddFunctionGroup(noFunctionGroup);

                                // Function names also get the letter appended, giving Gain A or
                                // Trim B, and the label is Input A or Input B.
                                string inputStr = "Input" + _abLetters[_abLetter];

                                if (PathRegularityConfig.HasStandardInput(regularity))
                                {
                                    // Input gain at slot 5 when the path has a standard input.
                                    twoPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Input.Input.5" + _version), inputStr, "Gain" + _abLetters[_abLetter], null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed));
                                }
                                else
                                {
                                    twoPageGroup.AddFunctionGroup(noFunctionGroup);
                                }

                                // Single trim at slot 6 when the regularity has one.
                                if (PathRegularityConfig.HasSingleTrim(regularity))
                                {
                                    twoPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Input.Input.6" + _version), inputStr, "Trim" + _abLetters[_abLetter], null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed));
                                }
                                else
                                {
                                    twoPageGroup.AddFunctionGroup(noFunctionGroup);
                                }

                                // Stereo balance (slot 8) and mono mode (slot 9) appear only on a
                                // Normal page, between blanks at 7 and 10. Reorder and Trim pages
                                // fall through to the format-aware trims.
                                if (PathRegularityConfig.HasStereoInputFunctions(regularity) && (_pageType == InputPageType.Normal))
                                {
                                    twoPageGroup.AddFunctionGroup(noFunctionGroup);
                                    twoPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Input.Input.8" + _version), inputStr, "Balance" + _abLetters[_abLetter], null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed));
                                    twoPageGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Input.Input.9" + _version), inputStr, "CycleMonoMode" + _abLetters[_abLetter], null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null));
                                    twoPageGroup.AddFunctionGroup(noFunctionGroup);
                                }
                                else
                                {
                                    // Reorder and Trim pages both get the front left/right, front
                                    // centre, rear and LFE trims at slots 7–10. A Normal page
                                    // without stereo functions gets four blanks.
                                    if (PathRegularityConfig.HasFormatAwareInputTrim(regularity) && (_pageType == InputPageType.Reorder || _pageType == InputPageType.Trim))
                                    {
                                        twoPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Input.Input.7" + _version), inputStr, "FrontLeftRightTrim" + _abLetters[_abLetter], null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed));
                                        twoPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Input.Input.8" + _version), inputStr, "FrontCentreTrim" + _abLetters[_abLetter], null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed));
                                        twoPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Input.Input.9" + _version), inputStr, "RearTrim" + _abLetters[_abLetter], null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed));
                                        twoPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Input.Input.10" + _version), inputStr, "LFETrim" + _abLetters[_abLetter], null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed));
                                    }
                                    else
                                    {
                                        for (int _row = 7; _row <= 10; ++_row)
                                        {
                                            twoPageGroup.AddFunctionGroup(noFunctionGroup);
                                        }
                                    }
                                }

                                // Side, top-front and top-rear trims at 11–13 appear only on the
                                // Trim page, so a Reorder page has blanks there.
                                if (PathRegularityConfig.HasFormatAwareInputTrim(regularity) && _pageType == InputPageType.Trim)
                                {
                                    twoPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Input.Input.11" + _version), inputStr, "SideTrim" + _abLetters[_abLetter], null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed));
                                    twoPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Input.Input.12" + _version), inputStr, "TopFrontTrim" + _abLetters[_abLetter], null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed));
                                    twoPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Input.Input.13" + _version), inputStr, "TopRearTrim" + _abLetters[_abLetter], null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed));
                                }
                                else
                                {
                                    for (int _row = 11; _row <= 13; ++_row)
                                    {
                                        twoPageGroup.AddFunctionGroup(noFunctionGroup);
                                    }
                                }

                                // Slot 14 holds the output level, labelled Output, when the direct
                                // out is configurable. Slots 15–16 are blank.
                                if (PathRegularityConfig.HasConfigurableDirectOut(regularity))
                                {
                                    twoPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Input.Input.14" + _version), "Output", "OutputLevel", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed));
                                }
                                else
                                {
                                    twoPageGroup.AddFunctionGroup(noFunctionGroup);
                                }

                                twoPageGroup.AddFunctionGroup(noFunctionGroup);
                                twoPageGroup.AddFunctionGroup(noFunctionGroup);
                            }
                        }

                        {
                            // Path label used as the display label for the paged routing strips.
                            NetworkFunctionId allDisabledLabel = new NetworkFunctionId("PathLabel", AssignerRegularity.Unknown, -1, 0, AssignerFunctionLocation.FunctionPanelDisplayed);

                            {
                                // The shared routing strips are built once per specifier and then
                                // appended into whichever bus pages show them. Each falls back to
                                // noFunctionGroup when the path does not route to that bus type.
                                FunctionGroup auxFilterGroup;
                                FunctionGroup auxLevelGroup;

                                if (PathRegularityConfig.RoutesToAuxes(regularity, false))
                                {
                                    // The aux switch and gain both pass -2 as their index and page
                                    // through the Aux paging function taken from
                                    // busPagingFunctions.
                                    auxFilterGroup = this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Routing.Shared.AuxIn"), allDisabledLabel, "RouteIn", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, busPagingFunctions[AssignerRegularity.Aux], null);
                                    auxLevelGroup = this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Routing.Shared.AuxGain"), allDisabledLabel, "RouteGain", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null, busPagingFunctions[AssignerRegularity.Aux], null);
                                }
                                else
                                {
                                    auxFilterGroup = noFunctionGroup;
                                    auxLevelGroup = noFunctionGroup;
                                }

                                {
                                    FunctionGroup mixMinusFilterGroup;
                                    FunctionGroup mixMinusLevelGroup;

                                    if (PathRegularityConfig.RoutesToMixMinuses(regularity, false))
                                    {
                                        mixMinusFilterGroup = this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Routing.Shared.MixMinusIn"), allDisabledLabel, "RouteIn", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, busPagingFunctions[AssignerRegularity.MixMinus], null);
                                        // The mix-minus level is a single PerMixMinusRouteGain
                                        // encoder labelled Mix Minuses with no paging function,
                                        // while its switch pages through the MixMinus paging
                                        // function.
                                        mixMinusLevelGroup = this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Routing.Shared.MixMinusGain"), "Mix Minuses", "PerMixMinusRouteGain", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null);
                                    }
                                    else
                                    {
                                        mixMinusFilterGroup = noFunctionGroup;
                                        mixMinusLevelGroup = noFunctionGroup;
                                    }

                                    {
                                        FunctionGroup trackBusFilterGroup;
                                        FunctionGroup trackBusLevelGroup;

                                        if (PathRegularityConfig.RoutesToTrackBusses(regularity, false))
                                        {
                                            trackBusFilterGroup = this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Routing.Shared.TrackBusIn"), allDisabledLabel, "RouteIn", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, busPagingFunctions[AssignerRegularity.TrackBus], null);
                                            // The track bus level is likewise an unpaged
                                            // PerTrackBusRouteGain encoder, while its switch is
                                            // paged.
                                            trackBusLevelGroup = this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Routing.Shared.TrackBusGain"), "Track Busses", "PerTrackBusRouteGain", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null);
                                        }
                                        else
                                        {
                                            trackBusFilterGroup = noFunctionGroup;
                                            trackBusLevelGroup = noFunctionGroup;
                                        }

                                        {
                                            FunctionGroup stemFilterGroup;
                                            FunctionGroup stemLevelGroup;

                                            if (PathRegularityConfig.RoutesToStems(regularity, false))
                                            {
                                                stemFilterGroup = this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Routing.Shared.StemIn"), allDisabledLabel, "RouteIn", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, busPagingFunctions[AssignerRegularity.Stem], null);
                                                stemLevelGroup = this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Routing.Shared.StemGain"), allDisabledLabel, "RouteGain", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null, busPagingFunctions[AssignerRegularity.Stem], null);
                                            }
                                            else
                                            {
                                                stemFilterGroup = noFunctionGroup;
                                                stemLevelGroup = noFunctionGroup;
                                            }

                                            {
                                                FunctionGroup masterFilterGroup;

                                                // Masters get only a switch strip; there is no
                                                // shared master level strip.
                                                if (PathRegularityConfig.RoutesToMasters(regularity, false))
                                                {
                                                    masterFilterGroup = this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId("BayFPStrip.Routing.Shared.MasterIn"), allDisabledLabel, "RouteIn", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, busPagingFunctions[AssignerRegularity.Master], null);
                                                }
                                                else
                                                {
                                                    masterFilterGroup = noFunctionGroup;
                                                }

                                                // One routing section and page per bus regularity.
                                                // Slots 1–9 depend on the kind of bus. Slots 10–16
                                                // depend on whether this path routes to that bus and
                                                // whether the bus offers per-bus or per-bus-type
                                                // level and pan.
                                                foreach (AssignerRegularity _busReg in routingBusRegularities)
                                                {
                                                    // The enum name forms the id suffix, for example
                                                    // BayFPSection.Routing.MixMinus, and the per-type
                                                    // function prefix, for example MixMinusRouteGain.
                                                    string _regularityStr = _busReg.ToString();
                                                    // Display label built from the bus regularity's full
                                                    // display name; the per-bus-type level and pan
                                                    // strips use it.
                                                    NetworkFunctionId _perSrcLabel = new NetworkFunctionId(CommonFunctionStore.GetDisplayFunctionId(AssignerRegularityNamesHelper.FullDisplayName(_busReg), LedColourType.AvionColourScheme, null), AssignerFunctionLocation.FunctionPanel);
                                                    FunctionGroup _routingSectionGroup = new FunctionGroup(_specifier.ToFunctionGroupId($"BayFPSection.Routing.{_regularityStr}"));
                                                    FunctionGroup _routingPageGroup = new FunctionGroup(_specifier.ToFunctionGroupId($"BayFPPage.Routing.{_regularityStr}"));

                                                    _routingSectionGroup.AddFunctionGroup(_routingPageGroup);

                                                    // This indexer lookup throws if
                                                    // BuildBusPagingFunctions did not add this bus
                                                    // regularity.
                                                    PagingFunction _pagingFunction = busPagingFunctions[_busReg];
                                                    // This flag gates only slots 10–16. Slots 1–9 use
                                                    // the shared strips chosen by the RoutesTo checks
                                                    // above.
                                                    bool _busPerRegAvail = PathRegularityConfig.RoutesToBusRegularity(regularity, _busReg);
                                                    bool _perBusLevAvail;
                                                    bool _perBusPanAvail;

                                                    // Mix-minus page slots: 1–4 are backfeed talkback,
                                                    // local talkback, gain and cue (or blanks), 5 is the
                                                    // switch, 6 the level, and 7–9 are blank. A bus
                                                    // regularity that matches none of the four branches
                                                    // gets nothing for slots 1–9, which would move every
                                                    // later strip nine slots earlier.
                                                    if (PathRegularityConfig.IsMixMinus(_busReg))
                                                    {
                                                        string _backfeedName = "Backfeed";

                                                        if (PathRegularityConfig.HasBackfeedControl(regularity))
                                                        {
                                                            _routingPageGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.1.{_regularityStr}"), _backfeedName, "Backfeed.Momentary.Talkback", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                                            _routingPageGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.2.{_regularityStr}"), _backfeedName, "Backfeed.Momentary.LocalTalkback", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                                            _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.3.{_regularityStr}"), _backfeedName, "Backfeed.FaderGain", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                                            _routingPageGroup.AddFunctionGroup(this.CreateStripTopSwitchFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.4.{_regularityStr}"), _backfeedName, "Backfeed.Cue", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                                        }
                                                        else
                                                        {
                                                            _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                            _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                            _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                            _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                        }

                                                        // The mix-minus shared strips fill slots 5 and 6,
                                                        // and the blanks at 7–9 bring the page to nine
                                                        // entries before the per-bus part.
                                                        _routingPageGroup.AddFunctionGroup(mixMinusFilterGroup);
                                                        _routingPageGroup.AddFunctionGroup(mixMinusLevelGroup);
                                                        _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                        _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                        _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                    }
                                                    else if (PathRegularityConfig.IsAux(_busReg) || PathRegularityConfig.IsTrackBus(_busReg))
                                                    {
                                                        // Aux and track bus pages share one layout showing
                                                        // both kinds: 1–2 blank, 3–4 aux switch and gain,
                                                        // 5–6 blank, 7–8 track bus switch and gain, 9 blank.
                                                        _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                        _routingPageGroup.AddFunctionGroup(noFunctionGroup);

                                                        _routingPageGroup.AddFunctionGroup(auxFilterGroup);
                                                        _routingPageGroup.AddFunctionGroup(auxLevelGroup);
                                                        _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                        _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                        _routingPageGroup.AddFunctionGroup(trackBusFilterGroup);
                                                        _routingPageGroup.AddFunctionGroup(trackBusLevelGroup);
                                                        _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                    }
                                                    else if (PathRegularityConfig.IsStem(_busReg))
                                                    {
                                                        // Stem page: 1–2 blank, 3–4 stem switch and gain,
                                                        // 5–9 blank.
                                                        _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                        _routingPageGroup.AddFunctionGroup(noFunctionGroup);

                                                        _routingPageGroup.AddFunctionGroup(stemFilterGroup);
                                                        _routingPageGroup.AddFunctionGroup(stemLevelGroup);

                                                        for (int _rowCount = 5; _rowCount <= 9; ++_rowCount)
                                                        {
                                                            _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                        }
                                                    }
                                                    else if (PathRegularityConfig.IsMaster(_busReg))
                                                    {
                                                        // Master page: eight blanks, then the master switch
                                                        // at slot 9.
                                                        for (int _rowCount = 1; _rowCount <= 8; ++_rowCount)
                                                        {
                                                            _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                        }

                                                        _routingPageGroup.AddFunctionGroup(masterFilterGroup);
                                                    }

                                                    // Per-bus pan and per-bus-type pan both require
                                                    // _busPerRegAvail. Either one means the level takes
                                                    // slot 10 and pan fills 11–16.
                                                    _perBusPanAvail = _busPerRegAvail && PathRegularityConfig.HasPerBusPanAsBusRoutingDest(_busReg);

                                                    bool _perBusTypePanAvail = _busPerRegAvail && PathRegularityConfig.HasPerBusTypePanAsBusRoutingDest(_busReg);

                                                    string _perBusPageGroupSpecialise;

                                                    // The specialiser keeps the level strip's id number
                                                    // equal to its slot. With pan available, the level
                                                    // sits at slot 10 (BayFPStrip.Routing.10.Aux).
                                                    // Without it, a blank takes slot 10 and the level
                                                    // moves to 11 (BayFPStrip.Routing.11.Aux). The two
                                                    // cases exclude each other, so the .11. level id
                                                    // never coexists with the pan strip of the same
                                                    // number.
                                                    if (_perBusPanAvail || _perBusTypePanAvail)
                                                    {
                                                        _perBusPageGroupSpecialise = ".10.";
                                                    }
                                                    else
                                                    {
                                                        _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                        _perBusPageGroupSpecialise = ".11.";
                                                    }

                                                    // Per-bus level takes precedence over per-bus-type
                                                    // level. The slot gets a paged RouteGain strip when
                                                    // per-bus level is available, otherwise a bus-named
                                                    // strip such as AuxRouteGain under the bus-type
                                                    // label, otherwise a blank.
                                                    _perBusLevAvail = _busPerRegAvail && PathRegularityConfig.HasPerBusLevelAsBusRoutingDest(_busReg);

                                                    if (_perBusLevAvail)
                                                    {
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing{_perBusPageGroupSpecialise}{_regularityStr}"), allDisabledLabel, "RouteGain", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null, _pagingFunction, null));
                                                    }
                                                    else if (_busPerRegAvail && PathRegularityConfig.HasPerBusTypeLevelAsBusRoutingDest(_busReg))
                                                    {
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing{_perBusPageGroupSpecialise}{_regularityStr}"), _perSrcLabel, $"{_regularityStr}RouteGain", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed));
                                                    }
                                                    else
                                                    {
                                                        _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                    }

                                                    // Pan options: paged per-bus encoders at 11–16, or
                                                    // per-bus-type encoders named like StemPanWidth, or
                                                    // five blanks at 12–16 when neither is available,
                                                    // with slot 11 then holding the level.
                                                    if (_perBusPanAvail)
                                                    {
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.11.{_regularityStr}"), allDisabledLabel, "PanLeftRight", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null, _pagingFunction, null));
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.12.{_regularityStr}"), allDisabledLabel, "PanWidth", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null, _pagingFunction, null));
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.13.{_regularityStr}"), allDisabledLabel, "PanDivergence", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null, _pagingFunction, null));
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.14.{_regularityStr}"), allDisabledLabel, "PanFrontRear", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null, _pagingFunction, null));
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.15.{_regularityStr}"), allDisabledLabel, "PanDepth", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null, _pagingFunction, null));
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.16.{_regularityStr}"), allDisabledLabel, "PanLFEGain", null, null, -2, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null, _pagingFunction, null));
                                                    }
                                                    else if (_perBusTypePanAvail)
                                                    {
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.11.{_regularityStr}"), _perSrcLabel, $"{_regularityStr}PanLeftRight", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.12.{_regularityStr}"), _perSrcLabel, $"{_regularityStr}PanWidth", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.13.{_regularityStr}"), _perSrcLabel, $"{_regularityStr}PanDivergence", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.14.{_regularityStr}"), _perSrcLabel, $"{_regularityStr}PanFrontRear", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.15.{_regularityStr}"), _perSrcLabel, $"{_regularityStr}PanDepth", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                                        _routingPageGroup.AddFunctionGroup(this.CreateStripEncoderFunctionGroup(_specifier.ToFunctionGroupId($"BayFPStrip.Routing.16.{_regularityStr}"), _perSrcLabel, $"{_regularityStr}PanLFEGain", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null));
                                                    }
                                                    else
                                                    {
                                                        for (int _row = 12; _row <= 16; ++_row)
                                                        {
                                                            _routingPageGroup.AddFunctionGroup(noFunctionGroup);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one depth encoder per AFV-capable group specifier, with id
        /// BayFPStrip.FaderMGVCA.AutomixGroup{Regular}Depth. None is added to a page here;
        /// BuildAutomixSelection names each by the same id.
        /// </summary>
        private void BuildAutomixDepthFunctionGroups()
        {
            foreach (FunctionGroupSpecifier functionGroupSpecifier in GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.AllAfvCapable))
            {
                this.CreateStripEncoderFunctionGroup(functionGroupSpecifier.ToFunctionGroupId("BayFPStrip.FaderMGVCA.AutomixGroup" + functionGroupSpecifier.Regular.ToString() + "Depth"), "Automix", "AutoMixGroupSlaveDepth", null, null, null, AssignerFunctionLocation.FunctionPanelDisplayed, null, null, null, null);
            }
        }

        private void BuildInputPageSwapper()
        {
            // Collects specifiers only for path regularities that have both intercancelling A/B
            // inputs and input reorder.
            FunctionGroupSpecifier[] _functionGroupSpecifiers = PathRegularityConfig.AllLayerablePathRegularities.Where(pathRegularity => PathRegularityConfig.HasIntercancellingABInputs(pathRegularity) && PathRegularityConfig.HasInputReorder(pathRegularity)).SelectMany(pathRegularity => GroupBuilder.GetFunctionGroupSpecifiers(pathRegularity)).ToArray();
            // Swaps the InputPage child of BayFPSection.Input. Each entry pairs an LED function
            // with the page id it selects, and the ids match those built in the input block; for
            // example, InputBReorderSelected selects BayFPPage.Input.Input.Reorder B.
            new LedDrivenGroupSwapper("BayFunctionpanelInputPageSwap",
                "BayFPSection.Input", "InputPage", _functionGroupSpecifiers,
                new LedDrivenGroupSwapper.FunctionDetails(new NetworkFunctionId("InputANormalSelected", AssignerRegularity.NonIdCsNamed, 0, 0, AssignerFunctionLocation.FunctionPanel), "BayFPPage.Input.Input A", null),
                new LedDrivenGroupSwapper.FunctionDetails(new NetworkFunctionId("InputBNormalSelected", AssignerRegularity.NonIdCsNamed, 0, 0, AssignerFunctionLocation.FunctionPanel), "BayFPPage.Input.Input B", null),
                new LedDrivenGroupSwapper.FunctionDetails(new NetworkFunctionId("InputAReorderSelected", AssignerRegularity.NonIdCsNamed, 0, 0, AssignerFunctionLocation.FunctionPanel), "BayFPPage.Input.Input.Reorder A", null),
                new LedDrivenGroupSwapper.FunctionDetails(new NetworkFunctionId("InputBReorderSelected", AssignerRegularity.NonIdCsNamed, 0, 0, AssignerFunctionLocation.FunctionPanel), "BayFPPage.Input.Input.Reorder B", null),
                new LedDrivenGroupSwapper.FunctionDetails(new NetworkFunctionId("InputATrimSelected", AssignerRegularity.NonIdCsNamed, 0, 0, AssignerFunctionLocation.FunctionPanel), "BayFPPage.Input.Input.Trim A", null),
                new LedDrivenGroupSwapper.FunctionDetails(new NetworkFunctionId("InputBTrimSelected", AssignerRegularity.NonIdCsNamed, 0, 0, AssignerFunctionLocation.FunctionPanel), "BayFPPage.Input.Input.Trim B", null));
        }

        /// <summary>
        /// Sets up a radio group over the QC9 slot of the fader page for the specifiers of path
        /// regularities with automix.
        /// </summary>
        private void BuildAutomixSelection()
        {
            FunctionGroupSpecifier[] _functionGroupSpecifiers = PathRegularityConfig.AllLayerablePathRegularities.Where(pathRegularity => PathRegularityConfig.HasAutoMix(pathRegularity)).SelectMany(pathRegularity => GroupBuilder.GetFunctionGroupSpecifiers(pathRegularity)).ToArray();
            // The depth options come from AFV-capable specifiers, while the radio group itself
            // applies to automix path specifiers.
            IEnumerable<FunctionGroupSpecifier> _functionGroupSpecifiers1 = GroupBuilder.GetFunctionGroupSpecifiers(AssignerRegularity.AllAfvCapable);

            List<RadioGroupSelectionFunctions.FunctionDetails> _functions = new List<RadioGroupSelectionFunctions.FunctionDetails>();
            // The first option selects the weight strip built at slot 9 in
            // BuildPathFunctionGroups; the depth options follow, one per AFV-capable specifier.
            _functions.Add(new RadioGroupSelectionFunctions.FunctionDetails("Select.BayFPPage.FaderMGVCA.QC9.Weight", new string[] { "Select Weight" }, "BayFPStrip.FaderMGVCA.9.Weight", null, LedColourType.AvionColourScheme, false, null));
            // _functions1 is the same list object, not a copy, so AddRange also extends
            // _functions.
            var _functions1 = _functions;
            // For a Regular whose text is 2, the option id is
            // Select.BayFPPage.FaderMGVCA.QC9.Depth.2 and the target strip is
            // BayFPStrip.FaderMGVCA.AutomixGroup2Depth, matching BuildAutomixDepthFunctionGroups.
            _functions1.AddRange(_functionGroupSpecifiers1.Select(specifier => new RadioGroupSelectionFunctions.FunctionDetails("Select.BayFPPage.FaderMGVCA.QC9.Depth." + specifier.Regular.ToString(), new string[] { "Select Depth " + specifier.Regular.ToString() }, "BayFPStrip.FaderMGVCA.AutomixGroup" + specifier.Regular.ToString() + "Depth", specifier, LedColourType.AvionColourScheme, false, null)));

            // Attaches to child QC9 of BayFPPage.FaderMGVCA, the name the weight strip was given
            // at slot 9.
            new RadioGroupSelectionFunctions(AssignerRegularity.System, 0, 0, "BayFPPage.FaderMGVCA", "QC9", _functionGroupSpecifiers, _functions1.ToArray(), LedColourType.AvionColourScheme);
        }

        /// <summary>
        /// Creates one paging function per routing bus regularity, registers it with the shared
        /// select function for that bus type, and stores it for the routing pages.
        /// </summary>
        private void BuildBusPagingFunctions()
        {
            foreach (AssignerRegularity _busReg in routingBusRegularities)
            {
                string _title;
                BusSelectFunction _selectFunction;

                // Each kind of bus picks its title and its shared select function from
                // GroupSharedFunctions.
                if (PathRegularityConfig.IsAux(_busReg))
                {
                    _title = "Aux";
                    _selectFunction = GroupSharedFunctions.AuxBusSelectFunction;
                }
                else if (PathRegularityConfig.IsStem(_busReg))
                {
                    _title = "Stem";
                    _selectFunction = GroupSharedFunctions.StemBusSelectFunction;
                }
                else if (PathRegularityConfig.IsMaster(_busReg))
                {
                    _title = "Master";
                    _selectFunction = GroupSharedFunctions.MasterBusSelectFunction;
                }
                else if (PathRegularityConfig.IsMixMinus(_busReg))
                {
                    _title = "MixMinus";
                    _selectFunction = GroupSharedFunctions.MixMinusBusSelectFunction;
                }
                else if (PathRegularityConfig.IsTrackBus(_busReg))
                {
                    _title = "TrackBus";
                    _selectFunction = GroupSharedFunctions.TrackBusSelectFunction;
                }
                else
                {
                    // A regularity matching none of the checks gets no dictionary entry, and the
                    // routing loop's indexer then throws KeyNotFoundException for it.
                    continue;
                }

                // Ids follow BayFunctionPanelPaging.{bus}, with .Range appended for the range id,
                // for example BayFunctionPanelPaging.Stem and BayFunctionPanelPaging.Stem.Range.
                PagingFunction _page = new PagingFunction("BayFunctionPanelPaging." + _busReg.ToString(), AssignerRegularity.NonIdCsNamed, 0, 0, _title, _busReg, "BayFunctionPanelPaging." + _busReg.ToString() + ".Range", LedColourType.AvionColourScheme, 1, false);

                _selectFunction.RegisterPagingFunction(_page);
                // Assigning through the indexer replaces any earlier entry for the same key, so a
                // second run on one instance leaves the newest paging functions in the dictionary.
                this.busPagingFunctions[_busReg] = _page;
            }
        }

        /// <summary>
        /// Kinds of input page. The value decides the id suffix and which trim and stereo strips a
        /// page carries.
        /// </summary>
        private enum InputPageType
        {
            Normal,
            Reorder,
            Trim
        }
    }
}
