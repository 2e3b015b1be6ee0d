/*
 * Builds the bay-parameter function-group configuration for a GroupBuilder. Static tables of
 * FunctionGroupSpecifier are formed per layerable path regularity, each one crossing an operation
 * with zone, sub-range and repeat settings; every table except the first drops the
 * SPEC_PROPERTY_REGULARITIES paths. A static constructor builds a blank Section, Page, SubPage and
 * Item chain from the name constants. The GroupBuilder hooks hand their work to ClearOptions,
 * ReduceControl and ExitPage. ResolveActivity turns a tree of ItemDescriptor records into nested
 * function groups that take their addressing from their parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerGroups.GenericFunction;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using PRIRORA.GraphicsAssignerLib;


namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class BayParamFunctionGroups : GroupBuilder
    {
        //create bay param functiongroup
        private static readonly FunctionGroupSpecifier[] parentMessage = PathRegularityConfig.AllLayerablePathRegularities.
            SelectMany(pathRegularity =>
            NewFunctionGroupSpecifier(pathRegularity, OperationId.PUBLISH, ZONE_GROUP, SPEC_BOARD1_RANGE).
            RepeatRange(MP_GROUP, SPEC_PROPERTY_REGULARITIES.Length - 1, 1)).ToArray();

        /// <summary>
        /// Five path-owned PUBLISH runs per non-property path, flattened in the listed order, with
        /// paths in the order of AllLayerablePathRegularities. The pending and ready runs pass
        /// SPEC_GENERIC_REGULARITIES.Length - 1 (for example 4 when that array has 5 entries). The
        /// record-end, shim and preview-last runs pass RECORD_SIZING.
        /// </summary>
        private static readonly FunctionGroupSpecifier[] firstContainer = PathRegularityConfig.AllLayerablePathRegularities.
            Where(pathRegularity => !SPEC_PROPERTY_REGULARITIES.Contains(pathRegularity)).
            SelectMany(pathRegularity => new IEnumerable<FunctionGroupSpecifier>[] {
            NewFunctionGroupSpecifier(pathRegularity, OperationId.PUBLISH, ZONE_GROUP, SPEC_GENERIC_PENDING).
            RepeatRange(MP_GROUP, SPEC_GENERIC_REGULARITIES.Length - 1, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.PUBLISH, ZONE_GROUP, SPEC_RECORD_END).
            RepeatRange(MP_GROUP, RECORD_SIZING, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.PUBLISH, ZONE_GROUP, SPEC_RECORD_END_SHIM).
            RepeatRange(MP_GROUP, RECORD_SIZING, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.PUBLISH, ZONE_GROUP, SPEC_GENERIC_READY).
            RepeatRange(MP_GROUP, SPEC_GENERIC_REGULARITIES.Length - 1, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.PUBLISH, ZONE_GROUP, SPEC_PREVIEW_LAST).
            RepeatRange(MP_GROUP, RECORD_SIZING, 1)}.SelectMany(specifiers => specifiers)).ToArray();

        /// <summary>
        /// Unlike the path-owned groups, these SAVE_CONFIG specifiers are addressed as
        /// AssignerRegularity.Console and repeated over the path regularity across SPEC_MP_RANGE.
        /// Each path with dynamics contributes one run under the console (the dynamics sub-pages'
        /// item selectors; ClearOptions builds those sub-pages only for the paths with dynamics).
        /// </summary>
        private static readonly FunctionGroupSpecifier[] firstTimer = PathRegularityConfig.AllLayerablePathRegularities.
            Where(pathRegularity => !SPEC_PROPERTY_REGULARITIES.Contains(pathRegularity) && pathRegularity.HasDynamics()).
            SelectMany(pathRegularity =>
            NewFunctionGroupSpecifier(AssignerRegularity.Console, OperationId.SAVE_CONFIG, ZONE_GROUP, SPEC_BOARD1_RANGE).
            RepeatRange(pathRegularity, SPEC_MP_RANGE)).ToArray();

        /// <summary>
        /// DEPLOY_BAYSESSION runs per non-property path. Unlike the PUBLISH table, all five runs,
        /// including the deployment and access runs, pass SPEC_GENERIC_REGULARITIES.Length - 1
        /// rather than RECORD_SIZING, and there is no record-end shim run.
        /// </summary>
        private static readonly FunctionGroupSpecifier[] activeSession = PathRegularityConfig.AllLayerablePathRegularities.
            Where(pathRegularity => !SPEC_PROPERTY_REGULARITIES.Contains(pathRegularity)).
            SelectMany(pathRegularity => new IEnumerable<FunctionGroupSpecifier>[] {
            NewFunctionGroupSpecifier(pathRegularity, OperationId.DEPLOY_BAYSESSION, ZONE_GROUP, SPEC_GENERIC_PENDING).
            RepeatRange(MP_GROUP, SPEC_GENERIC_REGULARITIES.Length - 1, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.DEPLOY_BAYSESSION, ZONE_GROUP, SPEC_RECORD_END).
            RepeatRange(MP_GROUP, SPEC_GENERIC_REGULARITIES.Length - 1, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.DEPLOY_BAYSESSION, ZONE_GROUP, SPEC_GENERIC_READY).
            RepeatRange(MP_GROUP, SPEC_GENERIC_REGULARITIES.Length - 1, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.DEPLOY_BAYSESSION, ZONE_GROUP, SPEC_GENERIC_DEPLOYMENT).
            RepeatRange(MP_GROUP, SPEC_GENERIC_REGULARITIES.Length - 1, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.DEPLOY_BAYSESSION, ZONE_GROUP, SPEC_GENERIC_ACCESS).
            RepeatRange(MP_GROUP, SPEC_GENERIC_REGULARITIES.Length - 1, 1)}.SelectMany(specifiers => specifiers)).ToArray();

        /// <summary>
        /// Console-addressed CHECKSUM_NODE specifiers are repeated over each non-property path
        /// across SPEC_MP_RANGE, like firstTimer. Here the dynamics filter is absent, so every
        /// non-property path contributes a run, and RepeatRange gets an extra argument of 1.
        /// </summary>
        private static readonly FunctionGroupSpecifier[] colorList = PathRegularityConfig.AllLayerablePathRegularities.
            Where(pathRegularity => !SPEC_PROPERTY_REGULARITIES.Contains(pathRegularity)).
            SelectMany(pathRegularity =>
            NewFunctionGroupSpecifier(AssignerRegularity.Console, OperationId.CHECKSUM_NODE, ZONE_GROUP, SPEC_BOARD1_RANGE).
            RepeatRange(pathRegularity, SPEC_MP_RANGE, 1)).ToArray();

        /// <summary>
        /// Same four-run layout as the PUBLISH table (pending, record end, record-end shim, ready)
        /// but for CLEAR_OPTIONS, with no preview-last run.
        /// </summary>
        private static readonly FunctionGroupSpecifier[] nodePosition = PathRegularityConfig.AllLayerablePathRegularities.
            Where(pathRegularity => !SPEC_PROPERTY_REGULARITIES.Contains(pathRegularity)).
            SelectMany(pathRegularity => new IEnumerable<FunctionGroupSpecifier>[] {
            NewFunctionGroupSpecifier(pathRegularity, OperationId.CLEAR_OPTIONS, ZONE_GROUP, SPEC_GENERIC_PENDING).
            RepeatRange(MP_GROUP, SPEC_GENERIC_REGULARITIES.Length - 1, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.CLEAR_OPTIONS, ZONE_GROUP, SPEC_RECORD_END).
            RepeatRange(MP_GROUP, RECORD_SIZING, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.CLEAR_OPTIONS, ZONE_GROUP, SPEC_RECORD_END_SHIM).
            RepeatRange(MP_GROUP, RECORD_SIZING, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.CLEAR_OPTIONS, ZONE_GROUP, SPEC_GENERIC_READY).
            RepeatRange(MP_GROUP, SPEC_GENERIC_REGULARITIES.Length - 1, 1)}.SelectMany(specifiers => specifiers)).ToArray();

        /// <summary>
        /// Path-owned EXIT_EMULATOR specifiers, repeated over MP_GROUP across SPEC_MP_RANGE. No
        /// third RepeatRange argument is passed here, unlike the count-based runs.
        /// </summary>
        private static readonly FunctionGroupSpecifier[] managerHandle = PathRegularityConfig.AllLayerablePathRegularities.
            Where(pathRegularity => !SPEC_PROPERTY_REGULARITIES.Contains(pathRegularity)).
            SelectMany(pathRegularity =>
            NewFunctionGroupSpecifier(pathRegularity, OperationId.EXIT_EMULATOR, ZONE_GROUP, SPEC_BOARD1_RANGE).
            RepeatRange(MP_GROUP, SPEC_MP_RANGE)).ToArray();

        /// <summary>
        /// Same shape as the EXIT_EMULATOR table, but for DEPLOY_VIEW.
        /// </summary>
        private static readonly FunctionGroupSpecifier[] activePropStore = PathRegularityConfig.AllLayerablePathRegularities.
            Where(pathRegularity => !SPEC_PROPERTY_REGULARITIES.Contains(pathRegularity)).
            SelectMany(pathRegularity =>
            NewFunctionGroupSpecifier(pathRegularity, OperationId.DEPLOY_VIEW, ZONE_GROUP, SPEC_BOARD1_RANGE).
            RepeatRange(MP_GROUP, SPEC_MP_RANGE)).ToArray();

        /// <summary>
        /// DISPOSE_TEMPLATE uses the same four runs as CLEAR_OPTIONS, in the same order.
        /// </summary>
        private static readonly FunctionGroupSpecifier[] addressHeader = PathRegularityConfig.AllLayerablePathRegularities.
            Where(pathRegularity => !SPEC_PROPERTY_REGULARITIES.Contains(pathRegularity)).
            SelectMany(pathRegularity => new IEnumerable<FunctionGroupSpecifier>[] {
            NewFunctionGroupSpecifier(pathRegularity, OperationId.DISPOSE_TEMPLATE, ZONE_GROUP, SPEC_GENERIC_PENDING).
            RepeatRange(MP_GROUP, SPEC_GENERIC_REGULARITIES.Length - 1, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.DISPOSE_TEMPLATE, ZONE_GROUP, SPEC_RECORD_END).
            RepeatRange(MP_GROUP, RECORD_SIZING, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.DISPOSE_TEMPLATE, ZONE_GROUP, SPEC_RECORD_END_SHIM).
            RepeatRange(MP_GROUP, RECORD_SIZING, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.DISPOSE_TEMPLATE, ZONE_GROUP, SPEC_GENERIC_READY).
            RepeatRange(MP_GROUP, SPEC_GENERIC_REGULARITIES.Length - 1, 1)}.SelectMany(specifiers => specifiers)).ToArray();

        /// <summary>
        /// Mixes two addressings. The pending and ready runs are addressed as
        /// AssignerRegularity.Console and repeated over the path with the SPEC_GENERIC_REGULARITIES
        /// array itself. The record-end and shim runs stay path-owned and are repeated over
        /// MP_GROUP with RECORD_SIZING.
        /// </summary>
        private static readonly FunctionGroupSpecifier[] idLength = PathRegularityConfig.AllLayerablePathRegularities.
            Where(pathRegularity => !SPEC_PROPERTY_REGULARITIES.Contains(pathRegularity)).
            SelectMany(pathRegularity => new IEnumerable<FunctionGroupSpecifier>[] {
            NewFunctionGroupSpecifier(AssignerRegularity.Console, OperationId.CHANGE_ASSISTANT, ZONE_GROUP, SPEC_GENERIC_PENDING).
            RepeatRange(pathRegularity, SPEC_GENERIC_REGULARITIES),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.CHANGE_ASSISTANT, ZONE_GROUP, SPEC_RECORD_END).
            RepeatRange(MP_GROUP, RECORD_SIZING, 1),
            NewFunctionGroupSpecifier(pathRegularity, OperationId.CHANGE_ASSISTANT, ZONE_GROUP, SPEC_RECORD_END_SHIM).
            RepeatRange(MP_GROUP, RECORD_SIZING, 1),
            NewFunctionGroupSpecifier(AssignerRegularity.Console, OperationId.CHANGE_ASSISTANT, ZONE_GROUP, SPEC_GENERIC_READY).
            RepeatRange(pathRegularity, SPEC_GENERIC_REGULARITIES)}.SelectMany(specifiers => specifiers)).ToArray();

        /// <summary>
        /// A single pending run of CONNECT_SOLUTION per non-property path, counted from
        /// SPEC_GENERIC_REGULARITIES.Length - 1.
        /// </summary>
        private static readonly FunctionGroupSpecifier[] dataSet = PathRegularityConfig.AllLayerablePathRegularities.
            Where(pathRegularity => !SPEC_PROPERTY_REGULARITIES.Contains(pathRegularity)).
            SelectMany(pathRegularity =>
            NewFunctionGroupSpecifier(pathRegularity, OperationId.CONNECT_SOLUTION, ZONE_GROUP, SPEC_GENERIC_PENDING).
            RepeatRange(MP_GROUP, SPEC_GENERIC_REGULARITIES.Length - 1, 1)).ToArray();

        private const int propStore = 4;
        /// <summary>
        /// Holds the value returned by the outer AddFunctionGroup call on the blank section group,
        /// and is set once in the static constructor.
        /// </summary>
        private static readonly FunctionGroup captionToken;
        /// <summary>
        /// Holds the value returned by AddFunctionGroup on the blank page group, and is captured by
        /// the assignment nested inside the constructor's expression.
        /// </summary>
        private static readonly FunctionGroup activeNames;
        
        private static readonly string[] currentName = {
            ""
        };


        //ALWAYS USE THIS GROUPSPECIFIER!!
        public static FunctionGroupSpecifier BlankGroupSpecifier = new FunctionGroupSpecifier(AssignerRegularity.SlateBayParameter23, 0, 0);
        public static string TopLevelGroupName = "BayParamFunctions";
        public static string SectionGroupNameStub = "BayParamSection.";
        public static string ContainerGroupNameStub = "BayParamContainer.";
        /// <summary>
        /// Static initializers run in textual order, so SectionGroupNameStub must stay above this
        /// line. If it were moved below, it would still be null here, and null + "Blank" would give
        /// "Blank" instead of "BayParamSection.Blank".
        /// </summary>
        public static string BlankSectionGroupName = SectionGroupNameStub + "Blank";
        /// <summary>
        /// The blank page, sub-page and item names are literals, not built from a stub.
        /// </summary>
        public static string BlankPageGroupName = "BayParamPage.Blank";
        public static string BlankSubPageGroupName = "BayParamSubPage.Blank";
        public static string BlankItemGroupName = "BayParamItem.Blank";

        /// <summary>
        /// Each section name is the stub plus a suffix, for example "BayParamSection." + "Fader"
        /// gives "BayParamSection.Fader".
        /// </summary>
        public static string FaderSectionGroupName = SectionGroupNameStub + "Fader";
        public static string EqSectionGroupName = SectionGroupNameStub + "EQ";
        /// <summary>
        /// This is the only name here built on the container stub, giving "BayParamContainer.EQ".
        /// </summary>
        public static string EqContainerGroupName = ContainerGroupNameStub + "EQ";
        public static string DelaySectionGroupName = SectionGroupNameStub + "Delay";
        public static string EyeconixSectionGroupName = SectionGroupNameStub + "Eyeconix";
        public static string DynamicsSectionGroupName = SectionGroupNameStub + "Dynamics";
        public static string InputSectionGroupName = SectionGroupNameStub + "Input";
        public static string PanSectionGroupName = SectionGroupNameStub + "Panner";
        public static string PerAuxSectionGroupName = SectionGroupNameStub + "Aux";
        public static string PerTrackBusSectionGroupName = SectionGroupNameStub + "TrackBus";
        public static string PerMixMinusSectionGroupName = SectionGroupNameStub + "MixMinus";
        public static string PerStemSectionGroupName = SectionGroupNameStub + "Stem";
        public static string PerMasterSectionGroupName = SectionGroupNameStub + "Master";
        public static string InsertSectionGroupName = SectionGroupNameStub + "Insert";
        private const string parentKeywords = "Page";
        private const string currentCaption = "SubPage";
        private const string pathHeader = "Item";

        //dynamics section
        public static DynamicsSection[] AllDynamicsSections = {DynamicsSection.Dynamics1, DynamicsSection.Dynamics2};

        /// <summary>
        /// Every field initializer, including BlankGroupSpecifier and the blank names, has run
        /// before this body. The chain below can therefore rely on them being set.
        /// </summary>
        static BayParamFunctionGroups()
        {
            // Arguments are evaluated innermost first. The Item group holding NoFunctionId is
            // built first, then added to the SubPage group, that to the Page group, and that to
            // the Section group. All four use BlankGroupSpecifier's addressing and differ only in
            // name.
            captionToken = new FunctionGroup(BlankGroupSpecifier.ToFunctionGroupId(BlankSectionGroupName)).AddFunctionGroup(
                activeNames = new FunctionGroup(BlankGroupSpecifier.ToFunctionGroupId(BlankPageGroupName)).AddFunctionGroup(
                    new FunctionGroup(BlankGroupSpecifier.ToFunctionGroupId(BlankSubPageGroupName)).AddFunctionGroup(
                        new FunctionGroup(BlankGroupSpecifier.ToFunctionGroupId(BlankItemGroupName)).AddFunction(NoFunctionId
                        ))));
        }

        /// <summary>
        /// This builder adds no control groups.
        /// </summary>
        protected override void BuildControlGroups()
        {
        }

        protected override void BuildFunctionGroups()
        {
            // All function groups of this builder come from ClearOptions.
            ClearOptions();
        }

        protected override void BuildSelectionFunctions()
        {
            // Called in this order: ReduceControl first, then ExitPage.
            ReduceControl();
            ExitPage();
        }

        /// <summary>
        /// Walks the descriptors depth-first, making a group for each one under captionSet and
        /// recursing into its SubItemIds with that new group as parent.
        /// </summary>
        private static void ResolveActivity(FunctionGroup captionSet, ItemDescriptor[] urlInitialized)
        {
            foreach (var model in urlInitialized)
            {
                // Only the name comes from the descriptor; regularity, regular and index are
                // copied from the parent group's id, so a whole subtree shares the addressing of
                // its root.
                var id = new FunctionGroupId(model.Name, captionSet.Id.Regularity, captionSet.Id.Regular, captionSet.Id.Index);
                // A descriptor with a PagingFunction becomes a BusPageFunctionGroup built from a
                // new FunctionGroupId over id; otherwise a plain FunctionGroup is used.
                var group = model.PagingFunction == null ? new FunctionGroup(id) : new BusPageFunctionGroup(
                    new FunctionGroupId(id), model.PagingFunction
                );

                if (model.FunctionName != null)
                {
                    // Each address part falls back to the parent's value when the descriptor
                    // leaves it null. For example, a FunctionRegular of null under a parent with
                    // Regular 3 gives 3, while a set FunctionIndex overrides the parent's index.
                    // FunctionLocation is passed as given.
                    var value = new NetworkFunctionId(
                        model.FunctionName,
                        model.FunctionRegularity ?? captionSet.Id.Regularity,
                        model.FunctionRegular ?? captionSet.Id.Regular,
                        model.FunctionIndex ?? captionSet.Id.Index,
                        model.FunctionLocation
                    );
                    // The function is attached before the group is linked to its parent or given
                    // children.
                    group.AddFunction(value);
                }

                // The group is linked into captionSet only if captionSet reports zero function
                // groups at this moment; the check is made again for each descriptor in the loop.
                if (captionSet.NumFunctionGroups == 0)
                {
                    // When SwapPoint is set, the two-argument AddFunctionGroup overload is used;
                    // otherwise the one-argument form is used.
                    if (model.SwapPoint != null)
                    {
                        captionSet.AddFunctionGroup(group, model.SwapPoint);
                    }
                    else
                    {
                        captionSet.AddFunctionGroup(group);
                    }
                }

                // Recursion happens whether or not the group was linked above, and it stops at
                // descriptors whose SubItemIds is null.
                if (model.SubItemIds != null)
                {
                    // The new group becomes the parent, so grandchildren take their regularity,
                    // regular and index from this group's id, which itself came from captionSet.
                    ResolveActivity(group, model.SubItemIds);
                }
            }
        }
    }
}
