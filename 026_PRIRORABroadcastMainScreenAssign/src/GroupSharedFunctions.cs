/*
 * Constructs the assigner functions that the main screen's path sections share, and keeps handles
 * to the ones other code needs. The overrides BuildSelectionFunctions and BuildHelperFunctions
 * each run a fixed sequence of private Add methods. Those methods build, in turn: section radio
 * groups and the AND switches that tie them together; bus select functions with paging functions
 * registered on them; effects rack slot shortcuts; lock, tap tempo and follow switches; selected
 * path input flags and the display options derived from them; and path linking with per-path solo,
 * listen and query following. Created objects live in static fields exposed through properties, so
 * every instance shares them and a later build overwrites an earlier one. Several Add methods read
 * fields set by earlier ones, so the call order inside the two overrides matters.
 */
#pragma warning disable 1591

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AssignerLib;
    using AssignerLib.Adaptors;
    using AssignerGroups;
    using FrontPanel.Shared;
    using FrontPanel.Shared.Query;
    using FrontPanel.Shared.SwitchFollowing;
    using GraphicsAssignerLib;
    using NetworkConnectionManagerLib;
    using NetworkTypes;
    using RalneRen.Platform.TempoTapTimer;
    using UIConfig;
    using UtilsLib;
    using global::BroadcastMainScreen.AssignerConfig;

    /// <summary>
    /// This class is to create the functions based on groups
    /// </summary>
    public class GroupSharedFunctions : GroupBuilder
    {
        /// <summary>
        /// Static and readonly, so one dictionary keyed by int is shared by every instance. The
        /// ScreenStripFunctionPanelLabelAdaptors property hands out this same object, not a copy,
        /// so entries added through it are seen by every reader.
        /// </summary>
        private static readonly Dictionary<int, FunctionPanelLabelAdaptor> screenStripFunctionPanelLabelAdaptors = new Dictionary<int, FunctionPanelLabelAdaptor>();
        /// <summary>
        /// Bus select functions, one per bus kind, assigned by AddBusSelectFunctions. They stay
        /// null until it runs, and both paging methods call RegisterPagingFunction on them, so they
        /// must be assigned before paging is built.
        /// </summary>
        private static BusSelectFunction auxBusSelectFunction;
        private static BusSelectFunction stemBusSelectFunction;
        private static BusSelectFunction masterBusSelectFunction;
        private static BusSelectFunction mixMinusBusSelectFunction;
        private static BusSelectFunction trackBusSelectFunction;
        private static BusSelectFunction vcaBusSelectFunction;
        private static BusSelectFunction muteGroupBusSelectFunction;
        /// <summary>
        /// Single paging functions (count argument 1), one per bus kind, each registered on the bus
        /// select function of the same regularity.
        /// </summary>
        private static PagingFunction auxSinglePagingFunction;
        private static PagingFunction stemSinglePagingFunction;
        private static PagingFunction masterSinglePagingFunction;
        private static PagingFunction mixMinusSinglePagingFunction;
        private static PagingFunction trackBusSinglePagingFunction;
        private static PagingFunction vcaSinglePagingFunction;
        private static PagingFunction muteGroupSinglePagingFunction;
        /// <summary>
        /// Upper panel paging functions (count argument 8) for aux, stem, master, mix minus and
        /// track bus. VCA and mute group use the detail view fields below instead.
        /// </summary>
        private static PagingFunction auxUpperPanelPagingFunction;
        private static PagingFunction stemUpperPanelPagingFunction;
        private static PagingFunction masterUpperPanelPagingFunction;
        private static PagingFunction mixMinusUpperPanelPagingFunction;
        private static PagingFunction trackBusUpperPanelPagingFunction;
        /// <summary>
        /// Detail view paging functions (count argument 16), used only for mute groups and VCAs.
        /// </summary>
        private static PagingFunction muteGroupDetailViewPagingFunction;
        private static PagingFunction vcaDetailViewPagingFunction;
        /// <summary>
        /// Lock toggle built by AddLockTempoAndFollowFunctions; null before that method runs.
        /// </summary>
        private static ToggleSwitchFunction lockDisabledFunction;

        /// <summary>
        /// Ids copied out of the StraightThroughFunctions made in AddSelectedPathInputFunctions.
        /// AddInputDisplayOptionFunctions builds its switches from the three FunctionIds, so these
        /// must be set before it runs.
        /// </summary>
        private static FunctionId selectedPathInputBActiveFunctionId;
        private static ControlId selectedPathInputBActiveControlId;
        private static FunctionId selectedPathInputReorderEnabledFunctionId;
        private static ControlId selectedPathInputReorderEnabledControlId;
        private static FunctionId selectedPathInputFormatAwareTrimEnabledFunctionId;
        private static ControlId selectedPathInputFormatAwareTrimEnabledControlId;
        /// <summary>
        /// Declared with the base type but assigned a PathListLinkingAndCopyingFunctions in
        /// AddPathLinkingFunctions. Linking-only members are reached through type tests in
        /// PathListLinkingSourcePathFunctionId and OnSurfaceIdChanged. The field is null until
        /// AddPathLinkingFunctions runs.
        /// </summary>
        private static PathListSwitchFunctions pathListSwitchFunctions;

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupSharedFunctions"/> class
        /// Constructor of GroupSharedFunctions
        /// </summary>
        public GroupSharedFunctions()
        {
        }

        /// <summary>
        /// For unit testing
        /// Gets AuxBusSelectFunction property
        /// </summary>
        public static BusSelectFunction AuxBusSelectFunction
        {
            // Returns null until AddBusSelectFunctions has run. Because the setter is private,
            // only this class can replace the value.
            get
            {
                return auxBusSelectFunction;
            }

            private set
            {
                auxBusSelectFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets StemBusSelectFunction property
        /// </summary>
        public static BusSelectFunction StemBusSelectFunction
        {
            get
            {
                return stemBusSelectFunction;
            }

            private set
            {
                stemBusSelectFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets MasterBusSelectFunction property
        /// </summary>
        public static BusSelectFunction MasterBusSelectFunction
        {
            get
            {
                return masterBusSelectFunction;
            }

            private set
            {
                masterBusSelectFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets MixMinusBusSelectFunction property
        /// </summary>
        public static BusSelectFunction MixMinusBusSelectFunction
        {
            get
            {
                return mixMinusBusSelectFunction;
            }

            private set
            {
                mixMinusBusSelectFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets TrackBusSelectFunction property
        /// </summary>
        public static BusSelectFunction TrackBusSelectFunction
        {
            get
            {
                return trackBusSelectFunction;
            }

            private set
            {
                trackBusSelectFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets VcaBusSelectFunction property
        /// </summary>
        public static BusSelectFunction VcaBusSelectFunction
        {
            get
            {
                return vcaBusSelectFunction;
            }

            private set
            {
                vcaBusSelectFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets MuteGroupBusSelectFunction property
        /// </summary>
        public static BusSelectFunction MuteGroupBusSelectFunction
        {
            get
            {
                return muteGroupBusSelectFunction;
            }

            private set
            {
                muteGroupBusSelectFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets AuxSinglePagingFunction property
        /// </summary>
        public static PagingFunction AuxSinglePagingFunction
        {
            // Null until AddSinglePagingFunctions runs; the same holds for each single paging
            // property below.
            get
            {
                return auxSinglePagingFunction;
            }

            private set
            {
                auxSinglePagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets StemSinglePagingFunction property
        /// </summary>
        public static PagingFunction StemSinglePagingFunction
        {
            get
            {
                return stemSinglePagingFunction;
            }

            private set
            {
                stemSinglePagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing.
        /// Gets MasterSinglePagingFunction property
        /// </summary>
        public static PagingFunction MasterSinglePagingFunction
        {
            get
            {
                return masterSinglePagingFunction;
            }

            private set
            {
                masterSinglePagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets MixMinusSinglePagingFunction property
        /// </summary>
        public static PagingFunction MixMinusSinglePagingFunction
        {
            get
            {
                return mixMinusSinglePagingFunction;
            }

            private set
            {
                mixMinusSinglePagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets TrackBusSinglePagingFunction property
        /// </summary>
        public static PagingFunction TrackBusSinglePagingFunction
        {
            get
            {
                return trackBusSinglePagingFunction;
            }

            private set
            {
                trackBusSinglePagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets VcaSinglePagingFunction property
        /// </summary>
        public static PagingFunction VcaSinglePagingFunction
        {
            get
            {
                return vcaSinglePagingFunction;
            }

            private set
            {
                vcaSinglePagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets MuteGroupSinglePagingFunction property
        /// </summary>
        public static PagingFunction MuteGroupSinglePagingFunction
        {
            get
            {
                return muteGroupSinglePagingFunction;
            }

            private set
            {
                muteGroupSinglePagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets AuxUpperPanelPagingFunction property
        /// </summary>
        public static PagingFunction AuxUpperPanelPagingFunction
        {
            // Null until AddUpperPanelPagingFunctions runs, which assigns this and the other upper
            // panel and detail view properties.
            get
            {
                return auxUpperPanelPagingFunction;
            }

            private set
            {
                auxUpperPanelPagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing.
        /// Gets StemUpperPanelPagingFunction property
        /// </summary>
        public static PagingFunction StemUpperPanelPagingFunction
        {
            get
            {
                return stemUpperPanelPagingFunction;
            }

            private set
            {
                stemUpperPanelPagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets MasterUpperPanelPagingFunction property
        /// </summary>
        public static PagingFunction MasterUpperPanelPagingFunction
        {
            get
            {
                return masterUpperPanelPagingFunction;
            }

            private set
            {
                masterUpperPanelPagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets MixMinusUpperPanelPagingFunction property
        /// </summary>
        public static PagingFunction MixMinusUpperPanelPagingFunction
        {
            get
            {
                return mixMinusUpperPanelPagingFunction;
            }

            private set
            {
                mixMinusUpperPanelPagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing.
        /// Gets TrackBusUpperPanelPagingFunction property
        /// </summary>
        public static PagingFunction TrackBusUpperPanelPagingFunction
        {
            get
            {
                return trackBusUpperPanelPagingFunction;
            }

            private set
            {
                trackBusUpperPanelPagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets MuteGroupDetailViewPagingFunction property
        /// </summary>
        public static PagingFunction MuteGroupDetailViewPagingFunction
        {
            // Detail view paging with count argument 16, registered on MuteGroupBusSelectFunction.
            get
            {
                return muteGroupDetailViewPagingFunction;
            }

            private set
            {
                muteGroupDetailViewPagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets VcaDetailViewPagingFunction property
        /// </summary>
        public static PagingFunction VcaDetailViewPagingFunction
        {
            // Detail view paging with count argument 16, registered on VcaBusSelectFunction.
            get
            {
                return vcaDetailViewPagingFunction;
            }

            private set
            {
                vcaDetailViewPagingFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets LockDisabledFunction property
        /// </summary>
        public static ToggleSwitchFunction LockDisabledFunction
        {
            // Set once per run of BuildHelperFunctions, by its first step.
            get
            {
                return lockDisabledFunction;
            }

            private set
            {
                lockDisabledFunction = value;
            }
        }

        /// <summary>
        /// For unit testing
        /// Gets ScreenStripFunctionPanelLabelAdaptors property
        /// </summary>
        public static Dictionary<int, FunctionPanelLabelAdaptor> ScreenStripFunctionPanelLabelAdaptors
        {
            // Get-only, so the dictionary reference cannot be replaced, although its contents can
            // change.
            get
            {
                return screenStripFunctionPanelLabelAdaptors;
            }
        }

        /// <summary>
        /// Gets SelectedPathInputBActiveFunctionId property
        /// </summary>
        public static FunctionId SelectedPathInputBActiveFunctionId
        {
            // Holds the field's initial value until AddSelectedPathInputFunctions assigns it from
            // the created function.
            get
            {
                return selectedPathInputBActiveFunctionId;
            }

            private set
            {
                selectedPathInputBActiveFunctionId = value;
            }
        }

        /// <summary>
        /// Gets SelectedPathInputBActiveControlId property
        /// </summary>
        public static ControlId SelectedPathInputBActiveControlId
        {
            // Control side of the same straight-through function whose FunctionId is exposed
            // above.
            get
            {
                return selectedPathInputBActiveControlId;
            }

            private set
            {
                selectedPathInputBActiveControlId = value;
            }
        }

        /// <summary>
        /// Gets SelectedPathInputReorderEnabledFunctionId property
        /// </summary>
        public static FunctionId SelectedPathInputReorderEnabledFunctionId
        {
            // Read by the reorder and trim display option switches as their second input.
            get
            {
                return selectedPathInputReorderEnabledFunctionId;
            }

            private set
            {
                selectedPathInputReorderEnabledFunctionId = value;
            }
        }

        /// <summary>
        /// Gets SelectedPathInputReorderEnabledControlId property
        /// </summary>
        public static ControlId SelectedPathInputReorderEnabledControlId
        {
            get
            {
                return selectedPathInputReorderEnabledControlId;
            }

            private set
            {
                selectedPathInputReorderEnabledControlId = value;
            }
        }

        /// <summary>
        /// Gets SelectedPathInputFormatAwareTrimEnabledFunctionId property
        /// </summary>
        public static FunctionId SelectedPathInputFormatAwareTrimEnabledFunctionId
        {
            // Third input of the normal and trim display option switches; the reorder switches do
            // not use it.
            get
            {
                return selectedPathInputFormatAwareTrimEnabledFunctionId;
            }

            private set
            {
                selectedPathInputFormatAwareTrimEnabledFunctionId = value;
            }
        }

        /// <summary>
        /// Gets SelectedPathInputFormatAwareTrimEnabledControlId property
        /// </summary>
        public static ControlId SelectedPathInputFormatAwareTrimEnabledControlId
        {
            get
            {
                return selectedPathInputFormatAwareTrimEnabledControlId;
            }

            private set
            {
                selectedPathInputFormatAwareTrimEnabledControlId = value;
            }
        }

        /// <summary>
        /// Gets PathListLinkingSourcePathFunctionId property
        /// </summary>
        public static FunctionId PathListLinkingSourcePathFunctionId
        {
            // Computed on each read rather than stored, so it reflects the current contents of
            // pathListSwitchFunctions.
            get
            {
                // A null field also fails the type pattern. So before AddPathLinkingFunctions
                // runs, or when the field holds something other than the linking subtype,
                // NoFunctionId is returned.
                if (!(pathListSwitchFunctions is PathListLinkingAndCopyingFunctions linker))
                {
                    return NoFunctionId;
                }

                // Reads the id from the linker object created in AddPathLinkingFunctions.
                return linker.SourcePathFunctionId;
            }
        }

        /// <inheritdoc/>
        protected override void BuildControlGroups()
        {
        }

        /// <summary>
        /// Method to add the Function Groups for Paths Section
        /// </summary>
        protected override void BuildFunctionGroups()
        {
        }

        /// <summary>
        /// Method to add the Radio Groups for Paths Section
        /// </summary>
        protected override void BuildSelectionFunctions()
        {
            // Section radio groups and their AND switches come first. They depend on none of the
            // fields set by the later steps.
            AddSectionSelectionFunctions();

            // Bus select functions must exist before the paging step, because AddPagingFunctions
            // registers each paging function on them. Swapping these two calls would dereference
            // null fields.
            AddBusSelectFunctions();

            AddPagingFunctions();

            // An instance method, unlike the three static steps before it. It reads no field those
            // steps set.
            this.AddEffectsRackSlotFunctions();
        }

        /// <summary>
        /// Method to add the Shared Helper Functions for Paths Section
        /// </summary>
        protected override void BuildHelperFunctions()
        {
            // Builds the lock, tap tempo and follow functions. It does not depend on the later
            // helper steps.
            AddLockTempoAndFollowFunctions();

            // Stores the three selected-path ids that AddInputDisplayOptionFunctions reads next,
            // so these two calls must stay in this order.
            this.AddSelectedPathInputFunctions();

            this.AddInputDisplayOptionFunctions();

            // Path linking runs last. It subscribes to surface id changes and applies the current
            // id at once.
            AddPathLinkingFunctions();
        }

        /// <summary>
        /// Method to get the Paths Select Function based on the Bus Regularity
        /// </summary>
        /// <param name="busRegularity">the AssignerRegularity for which Path Section</param>
        /// <returns>the Networkfunctionid based on the Bus Regularity</returns>
        public static NetworkFunctionId GetSelectBusFunctionId(AssignerRegularity busRegularity)
        {
            // The checks run in order and the first match wins; for example, a stem regularity
            // yields SelectStem. The five names match the Select AND switches that
            // AddSectionSelectionFunctions builds from its
            // pathsIgnoringBayProcessSwitchingFunctionGroups list, so renaming either side breaks
            // the link.
            string functionName;
            if (PathRegularityConfig.IsAux(busRegularity))
            {
                functionName = "SelectAux";
            }
            else if (PathRegularityConfig.IsStem(busRegularity))
            {
                functionName = "SelectStem";
            }
            else if (PathRegularityConfig.IsMaster(busRegularity))
            {
                functionName = "SelectMaster";
            }
            else if (PathRegularityConfig.IsTrackBus(busRegularity))
            {
                functionName = "SelectTrackBus";
            }
            else if (PathRegularityConfig.IsMixMinus(busRegularity))
            {
                functionName = "SelectMixMinus";
            }
            else
            {
                // Any regularity that none of the five checks accepts is reported through
                // PriroraAssert as lacking a select name.
                functionName = string.Empty;
                PriroraAssert.Assert(false, "BayGroups: Add Select function name for missing Regularity");
            }

            // The id always sits at Control, regular 0, index 0, on the Server location, whatever
            // the bus regularity; only the name differs.
            return new NetworkFunctionId(functionName, AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.Server);
        }

        /// <summary>
        /// Builds four radio group selection sets: bay, strip panel, channel view into bay, and bus
        /// navigation. All draw on shared legend arrays. It then adds AND switches named Select
        /// plus a section name, which join the matching entries of those sets, and per-path
        /// SelectOrProtect switches for each of them.
        /// </summary>
        private static void AddSectionSelectionFunctions()
        {
            // Flattens the function group specifiers of every layerable path regularity into one
            // array. These are the groups the bay radio set swaps.
            FunctionGroupSpecifier[] pathsSelectSwappableFunctionGroups =
                PathRegularityConfig.AllLayerablePathRegularities.SelectMany(regularity =>
                        GetFunctionGroupSpecifiers(regularity, null, null))
                    .ToArray();

            // Each legend array lists a short form first and, where one exists, a longer form, for
            // example Dyn1 then Dynamics1. The same arrays are reused by every radio set and AND
            // switch below, so the labels stay consistent.
            string[] eqAndNames =
            {
                "EQ"
            };
            string[] pannerAndNames =
            {
                "Pan",
                "Panner"
            };
            string[] dynamics1AndNames =
            {
                "Dyn1",
                "Dynamics1"
            };
            string[] dynamics2AndNames =
            {
                "Dyn2",
                "Dynamics2"
            };
            string[] inputAndNames =
            {
                "Input"
            };
            string[] insertAndNames =
            {
                "Ins",
                "Insert"
            };
            string[] faderMgVcaAndNames =
            {
                "Fader"
            };
            string[] delayAndNames =
            {
                "Delay"
            };
            string[] auxAndNames =
            {
                "Aux"
            };
            string[] mixMinusAndNames =
            {
                "Mix-",
                "MixMinus"
            };
            string[] trackBusAndNames =
            {
                "Track",
                "TrackBus"
            };
            string[] stemAndNames =
            {
                "Stem"
            };
            string[] masterAndNames =
            {
                "Master"
            };
            string[] routingViewAndNames =
            {
                "View",
                "RoutingView"
            };
            string[] eyeconixAndNames =
            {
                "Eyeconix"
            };
            string[] pathEventsAndNames =
            {
                "Events"
            };

            // Specifier for the BayParamSection regularity. It is used as the third group
            // specifier of the sections whose bus-details target is BusDetailsBlank.
            FunctionGroupSpecifier isBaySection =
                new FunctionGroupSpecifier(AssignerRegularity.BayParamSection);

            // The names, swap points and target arrays are parallel. Position 0 is
            // BayFPFunctions.Path at swap point Section, position 1 the bay param top level group,
            // and position 2 PathBayFunctions at BusDetails. So Bay.SelectEQ targets
            // BayFPSection.EQ, the EQ section group and BusDetailsBlank. Aux, MixMinus, TrackBus
            // and Stem pass new FunctionGroupSpecifier[3], three nulls, beside their own
            // BusDetailsPer targets. The others, Master included, pass isBaySection only in the
            // third slot.
            new RadioGroupSelectionFunctions(
                AssignerRegularity.Control,
                0,
                0,
                new[] { "BayFPFunctions.Path", BayParamFunctionGroups.TopLevelGroupName, "PathBayFunctions" },
                new[] { "Section", "Section", "BusDetails" },
                pathsSelectSwappableFunctionGroups,
                new[]
                {
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectEQ",
                        eqAndNames,
                        new[] { "BayFPSection.EQ", BayParamFunctionGroups.EqSectionGroupName, "BusDetailsBlank" },
                        new[] { null, null, isBaySection }),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectPanner",
                        pannerAndNames,
                        new[] { "BayFPSection.Pan", BayParamFunctionGroups.PanSectionGroupName, "BusDetailsBlank" },
                        new[] { null, null, isBaySection }),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectDynamics1",
                        dynamics1AndNames,
                        new[] { "BayFPSection.Dynamics1", BayParamFunctionGroups.DynamicsSectionGroupName + "1", "BusDetailsBlank" },
                        new[] { null, null, isBaySection }),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectDynamics2",
                        dynamics2AndNames,
                        new[] { "BayFPSection.Dynamics2", BayParamFunctionGroups.DynamicsSectionGroupName + "2", "BusDetailsBlank" },
                        new[] { null, null, isBaySection }),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectInput",
                        inputAndNames,
                        new[] { "BayFPSection.Input", BayParamFunctionGroups.InputSectionGroupName, "BusDetailsBlank" },
                        new[] { null, null, isBaySection }),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectInsert",
                        insertAndNames,
                        new[] { "BayFPSection.InsertA", BayParamFunctionGroups.InsertSectionGroupName, "BusDetailsBlank" },
                        new[] { null, null, isBaySection }),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectFader",
                        faderMgVcaAndNames,
                        new[] { "BayFPSection.FaderMGVCA", BayParamFunctionGroups.FaderSectionGroupName, "BusDetailsBlank" },
                        new[] { null, null, isBaySection }),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectDelay",
                        delayAndNames,
                        new[] { "BayFPSection.ConfigDelay", BayParamFunctionGroups.DelaySectionGroupName, "BusDetailsBlank" },
                        new[] { null, null, isBaySection }),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectAux",
                        auxAndNames,
                        new[] { "BayFPSection.Routing.Aux", BayParamFunctionGroups.PerAuxSectionGroupName, "BusDetailsPerAux" },
                        new FunctionGroupSpecifier[3]),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectMixMinus",
                        mixMinusAndNames,
                        new[] { "BayFPSection.Routing.MixMinus", BayParamFunctionGroups.PerMixMinusSectionGroupName, "BusDetailsPerMixMinus" },
                        new FunctionGroupSpecifier[3]),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectTrackBus",
                        trackBusAndNames,
                        new[] { "BayFPSection.Routing.TrackBus", BayParamFunctionGroups.PerTrackBusSectionGroupName, "BusDetailsPerTrackBus" },
                        new FunctionGroupSpecifier[3]),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectStem",
                        stemAndNames,
                        new[] { "BayFPSection.Routing.Stem", BayParamFunctionGroups.PerStemSectionGroupName, "BusDetailsPerStem" },
                        new FunctionGroupSpecifier[3]),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectMaster",
                        masterAndNames,
                        new[] { "BayFPSection.Routing.Master", BayParamFunctionGroups.PerMasterSectionGroupName, "BusDetailsBlank" },
                        new[] { null, null, isBaySection }),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "Bay.SelectEyeconix",
                        eyeconixAndNames,
                        new[] { "BayFPSection.ConfigEyeconix", BayParamFunctionGroups.EyeconixSectionGroupName, "BusDetailsBlank" },
                        new[] { null, null, isBaySection })
                });

            // Single-level set for the strip function panel. Each StripFP.Select entry targets a
            // StripFPSection group at swap point Section within StripFPFunctions.Path. This list
            // has RoutingView and PathEvents entries but no Eyeconix. Its names are the ones the
            // AND switches at the end of this method refer to.
            new RadioGroupSelectionFunctions(
                AssignerRegularity.Control,
                0,
                0,
                "StripFPFunctions.Path",
                "Section",
                StripFunctionPanelFunctionsGroups.SwappableStripFpFunctionGroupSpecifiers,
                new[]
                {
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectEQ",
                        eqAndNames,
                        "StripFPSection.EQ"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectPanner",
                        pannerAndNames,
                        "StripFPSection.Panner"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectDynamics1",
                        dynamics1AndNames,
                        "StripFPSection.Dynamics1"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectDynamics2",
                        dynamics2AndNames,
                        "StripFPSection.Dynamics2"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectInput",
                        inputAndNames,
                        "StripFPSection.Input"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectInsert",
                        insertAndNames,
                        "StripFPSection.Insert"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectFader",
                        faderMgVcaAndNames,
                        "StripFPSection.Fader"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectDelay",
                        delayAndNames,
                        "StripFPSection.Delay"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectAux",
                        auxAndNames,
                        "StripFPSection.Aux"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectMixMinus",
                        mixMinusAndNames,
                        "StripFPSection.MixMinus"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectTrackBus",
                        trackBusAndNames,
                        "StripFPSection.TrackBus"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectStem",
                        stemAndNames,
                        "StripFPSection.Stem"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectMaster",
                        masterAndNames,
                        "StripFPSection.Master"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectRoutingView",
                        routingViewAndNames,
                        "StripFPSection.RoutingView"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "StripFP.SelectPathEvents",
                        pathEventsAndNames,
                        "StripFPSection.PathEvents")
                });

            // A single specifier built from the regularity, regular and index of the
            // channel-view-into-bay group id. This set therefore acts on that one group.
            FunctionGroupSpecifier[] selectUpperBayPanelFunctionGroups =
            {
                new FunctionGroupSpecifier(
                    SelectChannelViewGroup.SelectChannelViewSectionIntoBayFnGrpId.Regularity,
                    SelectChannelViewGroup.SelectChannelViewSectionIntoBayFnGrpId.Regular,
                    SelectChannelViewGroup.SelectChannelViewSectionIntoBayFnGrpId.Index)
            };
            // Shared prefix of the target group names; for example, CVIntoBay.SelectEQ targets
            // SelectChannelViewSectionIntoBay.EQ.
            const string prefix = "SelectChannelViewSectionIntoBay.";
            // Takes its group name and swap point from SelectChannelViewGroup. It covers thirteen
            // sections, EQ through Master, with no routing view, path events or Eyeconix entries.
            new RadioGroupSelectionFunctions(
                AssignerRegularity.Control,
                0,
                0,
                SelectChannelViewGroup.SelectChannelViewSectionIntoBayFnGrpId.Name,
                SelectChannelViewGroup.SelectChannelViewSectionIntoBaySwapPoint,
                selectUpperBayPanelFunctionGroups,
                new[]
                {
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "CVIntoBay.SelectEQ",
                        eqAndNames,
                        prefix + "EQ"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "CVIntoBay.SelectPanner",
                        pannerAndNames,
                        prefix + "Panner"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "CVIntoBay.SelectDynamics1",
                        dynamics1AndNames,
                        prefix + "Dynamics1"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "CVIntoBay.SelectDynamics2",
                        dynamics2AndNames,
                        prefix + "Dynamics2"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "CVIntoBay.SelectInput",
                        inputAndNames,
                        prefix + "Input"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "CVIntoBay.SelectInsert",
                        insertAndNames,
                        prefix + "Insert"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "CVIntoBay.SelectFader",
                        faderMgVcaAndNames,
                        prefix + "Fader"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "CVIntoBay.SelectDelay",
                        delayAndNames,
                        prefix + "Delay"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "CVIntoBay.SelectAux",
                        auxAndNames,
                        prefix + "Aux"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "CVIntoBay.SelectMixMinus",
                        mixMinusAndNames,
                        prefix + "MixMinus"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "CVIntoBay.SelectTrackBus",
                        trackBusAndNames,
                        prefix + "TrackBus"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "CVIntoBay.SelectStem",
                        stemAndNames,
                        prefix + "Stem"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "CVIntoBay.SelectMaster",
                        masterAndNames,
                        prefix + "Master")
                });

            // Bus navigation set on the BusNavigationGroups root group, swap point
            // NavPanelFunctions. Its seven entries cover the five bus kinds, Fader and
            // RoutingView, and the SelectUpperPanel names it creates feed the AND switches below.
            new RadioGroupSelectionFunctions(
                AssignerRegularity.Control,
                0,
                0,
                "BusNavigationFunctions",
                "NavPanelFunctions",
                new[] { BusNavigationGroups.RootFunctionGroupId.GetFunctionGroupSpecifier() },
                new[]
                {
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "SelectUpperPanelAux",
                        auxAndNames,
                        "NavPanelFunctions.Aux"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "SelectUpperPanelStem",
                        stemAndNames,
                        "NavPanelFunctions.Stem"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "SelectUpperPanelMaster",
                        masterAndNames,
                        "NavPanelFunctions.Master"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "SelectUpperPanelMixMinus",
                        mixMinusAndNames,
                        "NavPanelFunctions.MixMinus"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "SelectUpperPanelTrackBus",
                        trackBusAndNames,
                        "NavPanelFunctions.TrackBus"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "SelectUpperPanelFader",
                        faderMgVcaAndNames,
                        "NavPanelFunctions.Fader"),
                    new RadioGroupSelectionFunctions.FunctionDetails(
                        "SelectUpperPanelRoutingView",
                        routingViewAndNames,
                        "NavPanelFunctions.RoutingView")
                });

            // Sections selected only through the strip panel and the channel view into bay. The
            // bus navigation set has no entry for them, so each AND switch built from this list
            // takes two inputs.
            NameLegendsPair<string, string[]>[] pathsWithBayProcessSwitchingFunctionGroups =
            {
                new NameLegendsPair<string, string[]>("EQ", eqAndNames),
                new NameLegendsPair<string, string[]>("Panner", pannerAndNames),
                new NameLegendsPair<string, string[]>("Dynamics1", dynamics1AndNames),
                new NameLegendsPair<string, string[]>("Dynamics2", dynamics2AndNames),
                new NameLegendsPair<string, string[]>("Input", inputAndNames),
                new NameLegendsPair<string, string[]>("Insert", insertAndNames),
                new NameLegendsPair<string, string[]>("Delay", delayAndNames)
            };
            // Each pair gives the section name used to build every function name and the legend
            // shown on the switch.
            foreach (NameLegendsPair<string, string[]> pair in pathsWithBayProcessSwitchingFunctionGroups)
            {
                // Builds a Select switch such as SelectEQ from StripFP.SelectEQ and
                // CVIntoBay.SelectEQ, both at Control 0,0 on the Server. Ids are built by name, so
                // these strings must match the FunctionDetails names above exactly.
                new AndSwitchFunction(
                    "Select" + pair.Name,
                    AssignerRegularity.Control,
                    0,
                    0,
                    pair.Legends,
                    new[]
                    {
                        new NetworkFunctionId("StripFP.Select" + pair.Name, AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.Server),
                        new NetworkFunctionId("CVIntoBay.Select" + pair.Name, AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.Server)
                    });

                // One switch per path index from 1 to 16 times UISizes.MaxChannelViews inclusive;
                // if that product were 32, indexes 1 to 32 would each get a SelectOrProtect
                // function at PathIndex regularity. The shared Select function is the first input,
                // the second input is null, and AutomationRecallProtectMode is passed last.
                for (int index = 1; index <= 16 * UISizes.MaxChannelViews; ++index)
                {
                    new TwoToOneSwitch(
                        new NetworkFunctionId("Select" + pair.Name, AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.Server),
                        null,
                        new FunctionId("SelectOrProtect" + pair.Name, AssignerRegularity.PathIndex, index, 0),
                        new NetworkFunctionId("AutomationRecallProtectMode", AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.Server));
                }
            }

            // Sections the bus navigation set also offers, so their AND switch adds a third input
            // from the SelectUpperPanel functions.
            NameLegendsPair<string, string[]>[] pathsIgnoringBayProcessSwitchingFunctionGroups =
            {
                new NameLegendsPair<string, string[]>("Fader", faderMgVcaAndNames),
                new NameLegendsPair<string, string[]>("Aux", auxAndNames),
                new NameLegendsPair<string, string[]>("MixMinus", mixMinusAndNames),
                new NameLegendsPair<string, string[]>("TrackBus", trackBusAndNames),
                new NameLegendsPair<string, string[]>("Stem", stemAndNames),
                new NameLegendsPair<string, string[]>("Master", masterAndNames)
            };
            // The loop variable plays the same role as pair in the loop above: a section name plus
            // its legends.
            foreach (NameLegendsPair<string, string[]> outlineSite in pathsIgnoringBayProcessSwitchingFunctionGroups)
            {
                // For example, SelectFader combines StripFP.SelectFader, CVIntoBay.SelectFader and
                // SelectUpperPanelFader. The Aux, MixMinus, TrackBus, Stem and Master switches
                // built here carry the names GetSelectBusFunctionId returns.
                new AndSwitchFunction(
                    "Select" + outlineSite.Name,
                    AssignerRegularity.Control,
                    0,
                    0,
                    outlineSite.Legends,
                    new[]
                    {
                        new NetworkFunctionId("StripFP.Select" + outlineSite.Name, AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.Server),
                        new NetworkFunctionId("CVIntoBay.Select" + outlineSite.Name, AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.Server),
                        new NetworkFunctionId("SelectUpperPanel" + outlineSite.Name, AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.Server)
                    });

                // Builds the same per-path SelectOrProtect switches as the earlier loop, over the
                // same index range.
                for (int index = 1; index <= 16 * UISizes.MaxChannelViews; ++index)
                {
                    new TwoToOneSwitch(
                        new NetworkFunctionId("Select" + outlineSite.Name, AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.Server),
                        null,
                        new FunctionId("SelectOrProtect" + outlineSite.Name, AssignerRegularity.PathIndex, index, 0),
                        new NetworkFunctionId("AutomationRecallProtectMode", AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.Server));
                }
            }

            // Path events appear only in the strip panel set, so this AND switch has a single
            // input.
            new AndSwitchFunction(
                "SelectPathEvents",
                AssignerRegularity.Control,
                0,
                0,
                pathEventsAndNames,
                new[]
                {
                    new NetworkFunctionId("StripFP.SelectPathEvents", AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.Server)
                });

            // Routing view is tied only to the bus navigation entry. StripFP.SelectRoutingView,
            // though created above, is not an input here.
            new AndSwitchFunction(
                "SelectRoutingView",
                AssignerRegularity.Control,
                0,
                0,
                routingViewAndNames,
                new[]
                {
                    new NetworkFunctionId("SelectUpperPanelRoutingView", AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.Server)
                });
        }

        /// <summary>
        /// Builds one AND switch per GlobalFxSlot regular, each named GoToEffectRacksAndSelectSlot
        /// at that regular. Its two inputs are the slot's selected function from
        /// FxSlotSelectionBlock and the Effects screen page root item. The switch is not stored, so
        /// nothing in this class reads it later.
        /// </summary>
        private void AddEffectsRackSlotFunctions()
        {
            // Both bounds come from AssignerRegularityHelper, and the loop includes the upper
            // bound.
            for (int index = AssignerRegularityHelper.Min(AssignerRegularity.GlobalFxSlot); index <= AssignerRegularityHelper.Max(AssignerRegularity.GlobalFxSlot); index++)
            {
                // The FxSlotSelectionBlock id is rewrapped with the Server location, while the
                // page item id uses AssignerLibraries.
                var effectsRacksFunc =
                    new[]
                    {
                        new NetworkFunctionId(FxSlotSelectionBlock.GetSelectedFunction("FXSlots", AssignerRegularity.GlobalFxSlot, index).Id, AssignerFunctionLocation.Server),
                        new NetworkFunctionId("ScreenPageRootItem.Effects", AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.AssignerLibraries)
                    };
                // Each iteration creates its own switch, using the loop index as the regular and 0
                // for the index.
                new AndSwitchFunction("GoToEffectRacksAndSelectSlot", AssignerRegularity.GlobalFxSlot, index, 0, new string[] { "foo" }, effectsRacksFunc);
            }
        }

        /// <summary>
        /// Method to add the Bus Select Functions
        /// </summary>
        private static void AddBusSelectFunctions()
        {
            // Seven bus select functions, all at BayParamSection 0,0, each tied to one bus
            // regularity and tagged with a category string. The tags are BusSelect for the five
            // bus kinds, VCASelect for VCA and MuteGroupSelect for mute groups. They are stored
            // through the private setters so the paging methods and tests can reach them.
            AuxBusSelectFunction = new BusSelectFunction(
                "SelectedAux",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "Aux"
                },
                new[]
                {
                    AssignerRegularity.Aux
                },
                "BusSelect");
            // Single legend and single regularity, the same shape as the aux function above.
            StemBusSelectFunction = new BusSelectFunction(
                "SelectedStem",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "Stem"
                },
                new[]
                {
                    AssignerRegularity.Stem
                },
                "BusSelect");
            // Two legends, short form first, as with Trck/Track and MG/Mute Group below.
            MasterBusSelectFunction = new BusSelectFunction(
                "SelectedMaster",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "Mstr",
                    "Master"
                },
                new[]
                {
                    AssignerRegularity.Master
                },
                "BusSelect");
            // Legend Mix-, the same text the mix minus paging functions show.
            MixMinusBusSelectFunction = new BusSelectFunction(
                "SelectedMixMinus",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "Mix-"
                },
                new[]
                {
                    AssignerRegularity.MixMinus
                },
                "BusSelect");
            // Track bus uses the short legend Trck before Track.
            TrackBusSelectFunction = new BusSelectFunction(
                "SelectedTrackBus",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "Trck",
                    "Track"
                },
                new[]
                {
                    AssignerRegularity.TrackBus
                },
                "BusSelect");
            // The only function tagged VCASelect; its paging functions use legend VCA.
            VcaBusSelectFunction = new BusSelectFunction(
                "SelectedVCA",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "VCA"
                },
                new[]
                {
                    AssignerRegularity.Vca
                },
                "VCASelect");
            // The only function tagged MuteGroupSelect; its paging functions use the short legend
            // MG.
            MuteGroupBusSelectFunction = new BusSelectFunction(
                "SelectedMuteGroup",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "MG",
                    "Mute Group"
                },
                new[]
                {
                    AssignerRegularity.MuteGroup
                },
                "MuteGroupSelect");
        }

        /// <summary>
        /// Method to add the Paging Functions
        /// </summary>
        private static void AddPagingFunctions()
        {
            // Single paging is built before upper panel paging. Each bus select function ends up
            // with two registered paging functions, the single one registered first.
            AddSinglePagingFunctions();
            AddUpperPanelPagingFunctions();
        }

        /// <summary>
        /// Method to add the Single Paging Functions
        /// </summary>
        private static void AddSinglePagingFunctions()
        {
            // Every single paging function uses count argument 1 and LedColourType.None, both
            // marked not to be changed, and sits at BayParamSection 0,0. Its range name is its own
            // name plus .Range. Each is registered with the bus select function of the same
            // regularity right after creation.
            AuxSinglePagingFunction = new PagingFunction(
                "SingleAuxPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "Aux",
                AssignerRegularity.Aux,
                "SingleAuxPaging.Range",
                LedColourType.None,   // Do NOT change this
                1,    // Do NOT change this
                false);
            // Throws NullReferenceException if AuxBusSelectFunction is still null, which is why
            // bus selects are built first.
            AuxBusSelectFunction.RegisterPagingFunction(AuxSinglePagingFunction);

            StemSinglePagingFunction = new PagingFunction(
                "SingleStemPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "Stem",
                AssignerRegularity.Stem,
                "SingleStemPaging.Range",
                LedColourType.None,
                1,
                false);
            StemBusSelectFunction.RegisterPagingFunction(StemSinglePagingFunction);

            // Master single paging shows the long legend Master rather than the bus select's short
            // Mstr.
            MasterSinglePagingFunction = new PagingFunction(
                "SingleMasterPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "Master",
                AssignerRegularity.Master,
                "SingleMasterPaging.Range",
                LedColourType.None,
                1,
                false);
            MasterBusSelectFunction.RegisterPagingFunction(MasterSinglePagingFunction);

            // Mix minus single paging uses the same Mix- legend as its bus select function.
            MixMinusSinglePagingFunction = new PagingFunction(
                "SingleMixMinusPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "Mix-",
                AssignerRegularity.MixMinus,
                "SingleMixMinusPaging.Range",
                LedColourType.None,
                1,
                false);
            MixMinusBusSelectFunction.RegisterPagingFunction(MixMinusSinglePagingFunction);

            // Track bus single paging shows Track, the longer of the two bus select legends.
            TrackBusSinglePagingFunction = new PagingFunction(
                "SingleTrackBusPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "Track",
                AssignerRegularity.TrackBus,
                "SingleTrackBusPaging.Range",
                LedColourType.None,
                1,
                false);
            TrackBusSelectFunction.RegisterPagingFunction(TrackBusSinglePagingFunction);

            VcaSinglePagingFunction = new PagingFunction(
                "SingleVcaPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "VCA",
                AssignerRegularity.Vca,
                "SingleVcaPaging.Range",
                LedColourType.None,
                1,
                false);
            VcaBusSelectFunction.RegisterPagingFunction(VcaSinglePagingFunction);

            // Mute group single paging shows MG and registers on MuteGroupBusSelectFunction,
            // completing the seven single registrations.
            MuteGroupSinglePagingFunction = new PagingFunction(
                "SingleMuteGroupPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "MG",
                AssignerRegularity.MuteGroup,
                "SingleMuteGroupPaging.Range",
                LedColourType.None,
                1,
                false);
            MuteGroupBusSelectFunction.RegisterPagingFunction(MuteGroupSinglePagingFunction);
        }

        /// <summary>
        /// Builds the second paging set. Aux, stem, master, mix minus and track bus get upper panel
        /// paging with count argument 8, while VCA and mute group get detail view paging with count
        /// argument 16. Each is again registered on its bus select function, so
        /// AddBusSelectFunctions must already have run.
        /// </summary>
        private static void AddUpperPanelPagingFunctions()
        {
            AuxUpperPanelPagingFunction = new PagingFunction(
                "AuxUpperPanelPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "Aux",
                AssignerRegularity.Aux,
                "AuxUpperPanelPaging.Range",
                LedColourType.None,   // Do NOT change this
                8,    // Do NOT change this
                false);
            AuxBusSelectFunction.RegisterPagingFunction(AuxUpperPanelPagingFunction);

            // Same shape as the aux upper panel paging, for the stem regularity.
            StemUpperPanelPagingFunction = new PagingFunction(
                "StemUpperPanelPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "Stem",
                AssignerRegularity.Stem,
                "StemUpperPanelPaging.Range",
                LedColourType.None,
                8,
                false);
            StemBusSelectFunction.RegisterPagingFunction(StemUpperPanelPagingFunction);

            // Master upper panel paging, registered on MasterBusSelectFunction.
            MasterUpperPanelPagingFunction = new PagingFunction(
                "MasterUpperPanelPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "Master",
                AssignerRegularity.Master,
                "MasterUpperPanelPaging.Range",
                LedColourType.None,
                8,
                false);
            MasterBusSelectFunction.RegisterPagingFunction(MasterUpperPanelPagingFunction);

            MixMinusUpperPanelPagingFunction = new PagingFunction(
                "VcaUpperPanelPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "Mix-",
                AssignerRegularity.MixMinus,
                "VcaUpperPanelPaging.Range",
                LedColourType.None,
                8,
                false);
            MixMinusBusSelectFunction.RegisterPagingFunction(MixMinusUpperPanelPagingFunction);

            // Track bus upper panel paging with count argument 8.
            TrackBusUpperPanelPagingFunction = new PagingFunction(
                "TrackBusUpperPanelPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "Track",
                AssignerRegularity.TrackBus,
                "TrackBusUpperPanelPaging.Range",
                LedColourType.None,
                8,
                false);
            TrackBusSelectFunction.RegisterPagingFunction(TrackBusUpperPanelPagingFunction);

            // VCA detail view paging, count argument 16, range VcaDetailViewPaging.Range.
            VcaDetailViewPagingFunction = new PagingFunction(
                "VcaDetailViewPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "VCA",
                AssignerRegularity.Vca,
                "VcaDetailViewPaging.Range",
                LedColourType.None,
                16,
                false);
            VcaBusSelectFunction.RegisterPagingFunction(VcaDetailViewPagingFunction);

            // Mute group detail view paging, count argument 16, with the MG legend.
            MuteGroupDetailViewPagingFunction = new PagingFunction(
                "MuteGroupDetailViewPaging",
                AssignerRegularity.BayParamSection,
                0,
                0,
                "MG",
                AssignerRegularity.MuteGroup,
                "MuteGroupDetailViewPaging.Range",
                LedColourType.None,
                16,
                false);
            MuteGroupBusSelectFunction.RegisterPagingFunction(MuteGroupDetailViewPagingFunction);
        }

        /// <summary>
        /// Builds the lock toggle, one tap tempo function per view server rack, and two switches
        /// that merge the plain and query follow functions.
        /// </summary>
        private static void AddLockTempoAndFollowFunctions()
        {
            // Toggle at BayParamSection 0,0 with legend Unlock and false as its last argument. It
            // is kept in LockDisabledFunction for other code and tests.
            LockDisabledFunction = new ToggleSwitchFunction(
                "ToggleSwitch.LockDisabled",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "Unlock"
                },
                false);

            // Runs over regulars from Min to Max of ViewServerRack inclusive; for rack 2 the
            // legends are Tempo and Rack 2 Tap Tempo. Each function is named
            // TapTempoFunction.TempoDelay, refers to TempoDelay, and is located on the Engine.
            for (int index = AssignerRegularityHelper.Min(AssignerRegularity.ViewServerRack); index <= AssignerRegularityHelper.Max(AssignerRegularity.ViewServerRack); index++)
            {
                new TempoTapFunction(
                    "TapTempoFunction.TempoDelay",
                    AssignerRegularity.ViewServerRack,
                    index,
                    0,
                    new[]
                    {
                        "Tempo",
                        "Rack " + index + " Tap Tempo"
                    },
                    "TempoDelay",
                    AssignerFunctionLocation.Engine);
            }

            QueryManager queryManager = Singleton<QueryManager>.Instance;

            // Builds CombinedFollowChannel, a plain FunctionId at BayParamSection 0,0. Its inputs
            // are FollowChannel and QueryFollowChannel, both from AssignerLibraries, with
            // QueryManager.QueryState as the fourth argument.
            new TwoToOneSwitch(
                new NetworkFunctionId("FollowChannel", AssignerRegularity.BayParamSection, 0, 0, AssignerFunctionLocation.AssignerLibraries),
                new NetworkFunctionId("QueryFollowChannel", AssignerRegularity.BayParamSection, 0, 0, AssignerFunctionLocation.AssignerLibraries),
                new FunctionId("CombinedFollowChannel", AssignerRegularity.BayParamSection, 0, 0),
                new NetworkFunctionId("QueryManager.QueryState", AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.AssignerLibraries));
            // Same arrangement for detail follow: FollowDetail and QueryFollowDetail feed
            // CombinedFollowDetail.
            new TwoToOneSwitch(
                new NetworkFunctionId("FollowDetail", AssignerRegularity.BayParamSection, 0, 0, AssignerFunctionLocation.AssignerLibraries),
                new NetworkFunctionId("QueryFollowDetail", AssignerRegularity.BayParamSection, 0, 0, AssignerFunctionLocation.AssignerLibraries),
                new FunctionId("CombinedFollowDetail", AssignerRegularity.BayParamSection, 0, 0),
                new NetworkFunctionId("QueryManager.QueryState", AssignerRegularity.Control, 0, 0, AssignerFunctionLocation.AssignerLibraries));
        }

        /// <summary>
        /// Creates three straight-through functions at Control 0,0 whose function and control ids
        /// share one name. Both ids of each are saved in the static properties.
        /// AddInputDisplayOptionFunctions builds its AND switches from the function ids, so it must
        /// run after this.
        /// </summary>
        private void AddSelectedPathInputFunctions()
        {
            StraightThroughFunction selectedPathInputBActive = new StraightThroughFunction(
                new FunctionId("SelectedPathInputBActive", AssignerRegularity.Control, 0, 0),
                new ControlId("SelectedPathInputBActive", AssignerRegularity.Control, 0, 0));

            // Both ids are read back from the created object's own properties.
            SelectedPathInputBActiveFunctionId = selectedPathInputBActive.FunctionId;
            SelectedPathInputBActiveControlId = selectedPathInputBActive.ControlId;

            StraightThroughFunction selectedPathInputReorderEnabled = new StraightThroughFunction(
                new FunctionId("SelectedPathInputReorderEnabled", AssignerRegularity.Control, 0, 0),
                new ControlId("SelectedPathInputReorderEnabled", AssignerRegularity.Control, 0, 0));

            // Same pattern for the reorder flag.
            SelectedPathInputReorderEnabledFunctionId = selectedPathInputReorderEnabled.FunctionId;
            SelectedPathInputReorderEnabledControlId = selectedPathInputReorderEnabled.ControlId;

            StraightThroughFunction selectedPathInputFormatAwareTrimEnabled = new StraightThroughFunction(
                new FunctionId("SelectedPathInputFormatAwareTrimEnabled", AssignerRegularity.Control, 0, 0),
                new ControlId("SelectedPathInputFormatAwareTrimEnabled", AssignerRegularity.Control, 0, 0));

            // Same pattern for the format-aware trim flag.
            SelectedPathInputFormatAwareTrimEnabledFunctionId = selectedPathInputFormatAwareTrimEnabled.FunctionId;
            SelectedPathInputFormatAwareTrimEnabledControlId = selectedPathInputFormatAwareTrimEnabled.ControlId;
        }

        /// <summary>
        /// Builds six AND switches at BayParamSection 0,0, one for each pairing of input A or B
        /// with normal, reorder or trim display. Each switch pairs a list of selected path input
        /// function ids, all on the Server, with a bool list of the same length, matched by
        /// position. The order is B active, reorder, trim. A normal passes false, false, false.
        /// </summary>
        private void AddInputDisplayOptionFunctions()
        {
            // Display Options
            new AndSwitchFunction(
                "InputANormalSelected",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "InputANormal"
                },
                new[]
                {
                    new NetworkFunctionId(SelectedPathInputBActiveFunctionId, AssignerFunctionLocation.Server),
                    new NetworkFunctionId(SelectedPathInputReorderEnabledFunctionId, AssignerFunctionLocation.Server),
                    new NetworkFunctionId(SelectedPathInputFormatAwareTrimEnabledFunctionId, AssignerFunctionLocation.Server)
                },
                false,
                false,
                LedColourType.None,
                false,
                new[]
                {
                    false,
                    false,
                    false
                });
            // Same three inputs; only the first flag, B active, is true.
            new AndSwitchFunction(
                "InputBNormalSelected",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "InputBNormal"
                },
                new[]
                {
                    new NetworkFunctionId(SelectedPathInputBActiveFunctionId, AssignerFunctionLocation.Server),
                    new NetworkFunctionId(SelectedPathInputReorderEnabledFunctionId, AssignerFunctionLocation.Server),
                    new NetworkFunctionId(SelectedPathInputFormatAwareTrimEnabledFunctionId, AssignerFunctionLocation.Server)
                },
                false,
                false,
                LedColourType.None,
                false,
                new[]
                {
                    true,
                    false,
                    false
                });
            // Two inputs only, so the trim flag does not take part. B active is false and reorder
            // is true.
            new AndSwitchFunction(
                "InputAReorderSelected",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "InputAReorder"
                },
                new[]
                {
                    new NetworkFunctionId(SelectedPathInputBActiveFunctionId, AssignerFunctionLocation.Server),
                    new NetworkFunctionId(SelectedPathInputReorderEnabledFunctionId, AssignerFunctionLocation.Server)
                },
                false,
                false,
                LedColourType.None,
                false,
                new[]
                {
                    false,
                    true
                });
            // B active and reorder both true, again without the trim input.
            new AndSwitchFunction(
                "InputBReorderSelected",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "InputBReorder"
                },
                new[]
                {
                    new NetworkFunctionId(SelectedPathInputBActiveFunctionId, AssignerFunctionLocation.Server),
                    new NetworkFunctionId(SelectedPathInputReorderEnabledFunctionId, AssignerFunctionLocation.Server)
                },
                false,
                false,
                LedColourType.None,
                false,
                new[]
                {
                    true,
                    true
                });
            // Trim true, with B active and reorder false.
            new AndSwitchFunction(
                "InputATrimSelected",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "InputATrim"
                },
                new[]
                {
                    new NetworkFunctionId(SelectedPathInputBActiveFunctionId, AssignerFunctionLocation.Server),
                    new NetworkFunctionId(SelectedPathInputReorderEnabledFunctionId, AssignerFunctionLocation.Server),
                    new NetworkFunctionId(SelectedPathInputFormatAwareTrimEnabledFunctionId, AssignerFunctionLocation.Server)
                },
                false,
                false,
                LedColourType.None,
                false,
                new[]
                {
                    false,
                    false,
                    true
                });
            // B active and trim true, reorder false.
            new AndSwitchFunction(
                "InputBTrimSelected",
                AssignerRegularity.BayParamSection,
                0,
                0,
                new[]
                {
                    "InputBTrim"
                },
                new[]
                {
                    new NetworkFunctionId(SelectedPathInputBActiveFunctionId, AssignerFunctionLocation.Server),
                    new NetworkFunctionId(SelectedPathInputReorderEnabledFunctionId, AssignerFunctionLocation.Server),
                    new NetworkFunctionId(SelectedPathInputFormatAwareTrimEnabledFunctionId, AssignerFunctionLocation.Server)
                },
                false,
                false,
                LedColourType.None,
                false,
                new[]
                {
                    true,
                    false,
                    true
                });
        }

        /// <summary>
        /// Handler for NetworkConnectionManager.SurfaceIdChanged, also called once directly from
        /// AddPathLinkingFunctions. It points the path list at LinkedPaths for the current surface
        /// on the Engine, or at NoFunctionId when there is none. For the linking subtype it also
        /// points the suspend link at LinkSuspend for the same surface. The sender and event args
        /// are ignored.
        /// </summary>
        private static void OnSurfaceIdChanged(object sender, EventArgs e)
        {
            // A nullable value; no value leads to NoFunctionId for both assignments below.
            SurfaceId? surfaceId = NetworkConnectionManager.Instance.GetSurfaceId();
            // The surface id is cast to short and passed as the fourth argument, with regular 0;
            // surface 3 gives LinkedPaths at Surface, 0, 3 on the Engine. This dereferences
            // pathListSwitchFunctions, so the field must be set before the handler runs.
            pathListSwitchFunctions.AssignToFunction(
                surfaceId.HasValue
                    ? new NetworkFunctionId("LinkedPaths", AssignerRegularity.Surface, 0, (short)surfaceId.Value, AssignerFunctionLocation.Engine)
                    : NoFunctionId);

            // Only the linking subtype has a suspend link assignment; any other
            // PathListSwitchFunctions skips this step.
            if (pathListSwitchFunctions is PathListLinkingAndCopyingFunctions linker)
            {
                linker.AssignToSuspendLinkFunction(
                    surfaceId.HasValue
                        ? new NetworkFunctionId("LinkSuspend", AssignerRegularity.Surface, 0, (short)surfaceId.Value, AssignerFunctionLocation.Engine)
                        : NoFunctionId);
            }
        }

        /// <summary>
        /// Creates the path list linking object and hooks it to the surface id. For every layerable
        /// path it then builds a following block over the path's select, solo, listen and query
        /// functions, plus momentary and combined solo switches. Index format display functions for
        /// bus destinations, VCAs and mute groups come last.
        /// </summary>
        private static void AddPathLinkingFunctions()
        {
            // One setup object, shared by every SwitchFollowingBlock created in the loop below.
            SwitchFollowingSetup pathLinkingSwitchSetup = new SwitchFollowingSetup();

            // Assigned before the subscription and the direct handler call, because
            // OnSurfaceIdChanged dereferences this field.
            pathListSwitchFunctions = new PathListLinkingAndCopyingFunctions(
                null,
                "PathLink",
                PathRegularityConfig.AllLayerablePathRegularities,
                new ControlId("LinkedPaths.Control", AssignerRegularity.Surface, 0, 0));

            NetworkConnectionManager.Instance.SurfaceIdChanged += OnSurfaceIdChanged;
            // Applies the current surface id at once; without this call the assignments would wait
            // for the next change event.
            OnSurfaceIdChanged(null, EventArgs.Empty);

            // Uses the same flattened specifiers as the bay section radio set, one per path group
            // of each layerable regularity.
            foreach (FunctionGroupSpecifier spec in PathRegularityConfig.AllLayerablePathRegularities.SelectMany(pathRegularity => GetFunctionGroupSpecifiers(pathRegularity, null, null)))
            {
                AssignerRegularity regularity = spec.Regularity;
                // The specifier's Regular serves as the path index in every id built in this
                // iteration.
                int index = spec.Regular;

                // A fresh map per path. Dictionary.Add throws on a repeated key, and each switch
                // type is added at most once per iteration.
                var pathLinkingSubFunctions = new Dictionary<FollowingSwitchType, NetworkFunctionId>();
                // Select is always present, using the path's is-selected function from
                // MasterSelectedPathBlock, rewrapped on the Server.
                pathLinkingSubFunctions.Add(
                    FollowingSwitchType.Select,
                    new NetworkFunctionId(MasterSelectedPathBlock.GetBlock().GetIsSelectedFunction(regularity, index).Id, AssignerFunctionLocation.Server));

                // Paths with AFL/PFL have Soloing follow AFL and PreListen follow PFL, both on the
                // Engine at this path's regularity and index.
                if (PathRegularityConfig.HasAflPfl(regularity))
                {
                    pathLinkingSubFunctions.Add(
                        FollowingSwitchType.Soloing,
                        new NetworkFunctionId("AFL", regularity, index, 0, AssignerFunctionLocation.Engine));
                    pathLinkingSubFunctions.Add(
                        FollowingSwitchType.PreListen,
                        new NetworkFunctionId("PFL", regularity, index, 0, AssignerFunctionLocation.Engine));
                }

                // Paths with query get Query and QueryHold functions here, and Talkback follows
                // the Query function on the Server.
                if (PathRegularityConfig.HasQuery(regularity))
                {
                    new QueryFunction("Query", regularity, index, 0);
                    new QueryHoldFunction("QueryHold", regularity, index, 0);

                    pathLinkingSubFunctions.Add(
                        FollowingSwitchType.Talkback,
                        new NetworkFunctionId("Query", regularity, index, 0, AssignerFunctionLocation.Server));
                }

                // Built from the shared setup and this path's map, so a path without AFL/PFL or
                // query follows only selection.
                SwitchFollowingBlock pathLinkingSwitchBlock = new SwitchFollowingBlock(pathLinkingSwitchSetup, pathLinkingSubFunctions);
                // The Talkback press handler returns true only when a query value exists and its
                // LED is not On; a null value or a lit LED gives false. It is set even when the
                // map has no Talkback entry.
                pathLinkingSwitchBlock.SetCustomPressHandler(
                    FollowingSwitchType.Talkback,
                    queryValue => queryValue != null && queryValue.LedStatus != LedStatus.On);

                // Four momentary wrappers per AFL/PFL path: AFL and PFL on the Engine and their
                // Follow variants on the Server. Each produces a name with the Momentary prefix.
                if (PathRegularityConfig.HasAflPfl(regularity))
                {
                    new LatchToMomentarySwitch("AFL", regularity, index, 0, "Momentary.AFL", true, null, AssignerFunctionLocation.Engine);
                    new LatchToMomentarySwitch("PFL", regularity, index, 0, "Momentary.PFL", true, null, AssignerFunctionLocation.Engine);
                    new LatchToMomentarySwitch("Follow.AFL", regularity, index, 0, "Momentary.Follow.AFL", true, null, AssignerFunctionLocation.Server);
                    new LatchToMomentarySwitch("Follow.PFL", regularity, index, 0, "Momentary.Follow.PFL", true, null, AssignerFunctionLocation.Server);
                }

                // Applies only to paths with both AFL/PFL and solo in place, a subset of the paths
                // above. The momentary switches just made are therefore always available as first
                // inputs here.
                if (PathRegularityConfig.HasAflPfl(regularity) && PathRegularityConfig.HasSoloInPlace(regularity))
                {
                    // Builds CombinedAFLSIP for this path from Momentary.AFL on the Server and
                    // DisableOnIsolate.Momentary.SIP on the Engine.
                    var combineWithAFL = new TwoToOneSwitchWhenValid(
                        new NetworkFunctionId("Momentary.AFL", regularity, index, 0, AssignerFunctionLocation.Server),
                        new NetworkFunctionId("DisableOnIsolate.Momentary.SIP", regularity, index, 0, AssignerFunctionLocation.Engine),
                        new FunctionId("CombinedAFLSIP", regularity, index, 0));

                    // Builds CombinedFollowAFLSIP the same way, using the Follow variant.
                    var combineWithFollowAFL = new TwoToOneSwitchWhenValid(
                        new NetworkFunctionId("Momentary.Follow.AFL", regularity, index, 0, AssignerFunctionLocation.Server),
                        new NetworkFunctionId("DisableOnIsolate.Momentary.SIP", regularity, index, 0, AssignerFunctionLocation.Engine),
                        new FunctionId("CombinedFollowAFLSIP", regularity, index, 0));
                }
            }

            // Every regular of every bus routing destination regularity gets a display function
            // named after the regularity's text plus IndexFormat, with format {0}. The regular
            // goes in the fourth argument, with 0 as the third.
            foreach (var regularity in PathRegularityConfig.AllBusRoutingDestRegularities)
            {
                foreach (var regular in AssignerRegularityHelper.AllRegulars(regularity))
                {
                    new IndexFormatDisplayFunction(
                        regularity + "IndexFormat",
                        AssignerRegularity.BayParamSection,
                        0,
                        regular,
                        "{0}",
                        regularity,
                        LedColourType.None);
                }
            }

            // VCAs get the same kind of display function under the fixed name VCAIndexFormat.
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Vca))
            {
                new IndexFormatDisplayFunction(
                    "VCAIndexFormat",
                    AssignerRegularity.BayParamSection,
                    0,
                    regular,
                    "{0}",
                    AssignerRegularity.Vca,
                    LedColourType.None);
            }

            // Mute groups get two functions per regular: MGIndexFormat with {0}, and
            // MGLabelledIndexFormat with an MG prefix before the placeholder.
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.MuteGroup))
            {
                new IndexFormatDisplayFunction(
                    "MGIndexFormat",
                    AssignerRegularity.BayParamSection,
                    0,
                    regular,
                    "{0}",
                    AssignerRegularity.MuteGroup,
                    LedColourType.None);
                new IndexFormatDisplayFunction(
                    "MGLabelledIndexFormat",
                    AssignerRegularity.BayParamSection,
                    0,
                    regular,
                    "MG {0}",
                    AssignerRegularity.MuteGroup,
                    LedColourType.None);
            }
        }
    }
}
