/*
 * Builds the assigner's effects-parameter hierarchy. For each effects-rack host it builds nested
 * control groups that end in a parameter-display control. For each effect slot it builds function
 * groups nested as rack type, then page at Level1, then parameter at Level2. The build overrides
 * fill every level with an empty placeholder. The static Make...SelectionFunction methods add
 * selection functions that swap real page and parameter groups into those levels, finding parent
 * groups only by dotted names from the name helpers at the end. Intercancel sets are cached
 * statically per specifier and shared across calls.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.Effects.ViewModels;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
    public class EffectsParamsGroups : GroupBuilder
    {
        /// <summary>
        /// Root of every function-group name, and the name of each slot's top-level group:
        /// GetFunctionGroupName(Dyn1) gives "EffectsParams.Dyn1", and GetParamFunctionGroupName(2,
        /// "Gain", 3) gives "EffectsParams.L2.Gain.I3".
        /// </summary>
        public const String TopLevelFunctionGroupName = "EffectsParams";
        /// <summary>
        /// Swap point in each slot's top-level group where the rack-type group goes;
        /// BuildFunctionGroups fills it with NoTypeFunctionGroup and BuildSelectionFunctions gives
        /// the same name to EffectSlotGroupSwapper.
        /// </summary>
        private const String TypeSwapPoint = "Type";
        /// <summary>
        /// Entries must stay unique, because BuildSelectionFunctions turns this array into a
        /// dictionary with ToDictionary, which throws on a repeated key. None is listed too, so
        /// each slot also gets a None rack-type group.
        /// </summary>
        public static readonly EffectsRackType[] EffectsRackTypes =
            {
            EffectsRackType.None,
            //Channel
            EffectsRackType.Dyn1,
            EffectsRackType.Dyn3,
            EffectsRackType.ABde_555,
            EffectsRackType.ABde_557,
            EffectsRackType.ABde_556,
            EffectsRackType.ABdeV2_DI,
            EffectsRackType.ABdeV2_Dn,
            EffectsRackType.Eq1JD,
            EffectsRackType.Eq1_377,
            EffectsRackType.Dyn3JD_336,
            EffectsRackType.Eq1_E384JD,
            EffectsRackType.Eq2_E384JD,
            EffectsRackType.Eq3_E384JD,
            EffectsRackType.Dyn4,
            //aux
            EffectsRackType.Plate,
            EffectsRackType.Verb,
            EffectsRackType.TMon,
            EffectsRackType.TpMono,
            EffectsRackType.Tape1,
            EffectsRackType.RtVerb,
            EffectsRackType.Dyn4JD,
            EffectsRackType.Dyn4JDPlug,
            //G
            EffectsRackType.Gate1,
            EffectsRackType.Gate2,
            EffectsRackType.DeEss,
            EffectsRackType.Dyn1DI,
            EffectsRackType.Snake,
            EffectsRackType.Dyn2JD,
            EffectsRackType.StripCFG,
            EffectsRackType.DynMS,
            EffectsRackType.TapMon,
            EffectsRackType.TapMonDF,
            //Bus
            EffectsRackType.Mixer_Stereo,
            EffectsRackType.Eq3JD_384,
            EffectsRackType.Eq3JD_384UV,
            EffectsRackType.Dyn0,
            EffectsRackType.Dyn2,
            EffectsRackType.Dyn2_124,
            EffectsRackType.Dyn4TBus,
            //Matrix
            EffectsRackType.Mixer_Mono,
            EffectsRackType.Eq2C,
            EffectsRackType.Eq2,
            EffectsRackType.Mixer_Surround,
            EffectsRackType.Dyn0_551,
            EffectsRackType.MixerEqOut,
            EffectsRackType.MixerDynOut,
            EffectsRackType.DAW_Talkback,
            //13
            EffectsRackType.Amp,
            EffectsRackType.AmpCabinet,
            EffectsRackType.Cabinet,
            //14
            EffectsRackType.Distortion,
            EffectsRackType.Dist,
            EffectsRackType.Chorus,
            EffectsRackType.Phaser,
            EffectsRackType.BSF,
            EffectsRackType.Filter,
            EffectsRackType.U195,
            EffectsRackType.Filt,
            //15
            EffectsRackType.Delay,
            //16
            EffectsRackType.Compressor,
            EffectsRackType.BusComp,
            EffectsRackType.PluginTransform,
            EffectsRackType.PluginGlue,
            EffectsRackType.StereoWidth,
            //17
            EffectsRackType.Analyser1,
            EffectsRackType.Analyser2,
            EffectsRackType.Spring,
            EffectsRackType.ABdeV2_Up,
            EffectsRackType.Gate3,
            EffectsRackType.Flanger,
            EffectsRackType.Analyser3,
            EffectsRackType.Dyn5,
            EffectsRackType.Eq4JD,
            EffectsRackType.Eq1_378,
            EffectsRackType.Dyn3JD,
            EffectsRackType.Dyn2_125,
            EffectsRackType.Dyn6,
            EffectsRackType.Mixer_Quad
        };

        /// <summary>
        /// Swap point in each rack-type group where a page (L1) group goes; parameters are swapped
        /// one level lower, at the literal "Level2".
        /// </summary>
        public const String PageSwapPoint = "Level1";

        /// <summary>
        /// Built once at type initialization from every AssignerControlLocation whose
        /// EffectsContainerHost is not Invalid; a location X gets "X.EffectsParams" with Single
        /// regularity, regular 1 and index 0.
        /// </summary>
        static Dictionary<AssignerControlLocation, ControlGroupId> controlGroupIds = Enum.GetValues(typeof(AssignerControlLocation)).Cast<AssignerControlLocation>()
        .Where(location => location.EffectsContainerHost() != EffectsContainerHosts.Invalid).ToDictionary(location => location, location => new ControlGroupId(location.ToString() + ".EffectsParams", AssignerRegularity.Single, 1, 0));

        /// <summary>
        /// Placeholder parameter level holding only NoFunctionId. Each newly made page selection
        /// group holds it at Level2 until a parameter selection function swaps a parameter group
        /// in.
        /// </summary>
        private static FunctionGroup noParamsGroup = new FunctionGroup(GetFunctionGroupName(EffectsRackType.Dyn1, ".L2"), AssignerRegularity.Regular, 0, 0).AddFunction(NoFunctionId);

        /// <summary>
        /// Rack-type group for None at Regular 0, 0; every slot's top-level group starts with it at
        /// the Type swap point, and its id is the swapper's default.
        /// </summary>
        public static readonly FunctionGroup NoTypeFunctionGroup = MakeRackTypeGroup(new FunctionGroupSpecifier(AssignerRegularity.Regular, 0, 0), EffectsRackType.None);


        /// <summary>
        /// Index 0 is shared by page selection functions and simple parameter selection functions;
        /// index 1 serves paged parameter selection functions when the caller passes no set. Each
        /// set is created on first use for a specifier and reused afterwards.
        /// </summary>
        private static Dictionary<FunctionGroupSpecifier, GroupSelectionFunctionIntercancelSet>[] intercancelSets =
        {
            new Dictionary<FunctionGroupSpecifier, GroupSelectionFunctionIntercancelSet>(),
            new Dictionary<FunctionGroupSpecifier, GroupSelectionFunctionIntercancelSet>()
        };

        /// <summary>
        /// One name array shared by every GroupSelectionFunction built here.
        /// </summary>
        static String[] selectNames = { "Select" };

        /// <summary>
        /// Throws KeyNotFoundException for a host whose EffectsContainerHost is Invalid, since such
        /// hosts were never added.
        /// </summary>
        public static ControlGroupId GetTopLevelControlGroupId(AssignerControlLocation host) { return controlGroupIds[host]; }

        protected override void BuildControlGroups()
        {
            // Only EffectsRack hosts get a display hierarchy, although controlGroupIds also holds
            // ids for other valid hosts.
            foreach (var location in controlGroupIds.Keys)
                if (location.EffectsContainerHost() == EffectsContainerHosts.EffectsRack)
                    BuildParamDisplayControlGroup(location);
        }
        private void BuildParamDisplayControlGroup(AssignerControlLocation host)
        {
            var controlGroupId = controlGroupIds[host];
            var controlGroup = new ControlGroup(controlGroupId, AssignerControlLocation.Plugin);
            // The three nested levels, named Type, L1 and L2, mirror the function-group levels.
            // Each copies regularity, regular and index from the top-level id and sits at Plugin;
            // only the leaf control is placed at the host itself.
            var l1 = new ControlGroup(controlGroupId.Name + ".Type", controlGroupId.Regularity, controlGroupId.Regular, controlGroupId.Index, AssignerControlLocation.Plugin);
            var l2 = new ControlGroup(controlGroupId.Name + ".L1", controlGroupId.Regularity, controlGroupId.Regular, controlGroupId.Index, AssignerControlLocation.Plugin);
            var l3 = new ControlGroup(controlGroupId.Name + ".L2", controlGroupId.Regularity, controlGroupId.Regular, controlGroupId.Index, AssignerControlLocation.Plugin);
            var controlName = host.ToString() + ".ParamDisplay";
            // Nested inside-out: the "<host>.ParamDisplay" control goes into L2, L2 into L1, L1
            // into the Type group, and that into the top-level group. No reference is kept here.
            controlGroup.AddControlGroup(l1.AddControlGroup(l2.AddControlGroup(l3.AddControl(controlName, location: host))));
        }

        protected override void BuildFunctionGroups()
        {
            // Each effect-slot specifier gets a top-level group holding NoTypeFunctionGroup at
            // Type, plus a group chain for every listed rack type under the same specifier.
            foreach (var item in GetFunctionGroupSpecifiers(AssignerRegularity.EffectSlot))
            {
                new FunctionGroup(item.ToFunctionGroupId(TopLevelFunctionGroupName))
                    .AddFunctionGroup(NoTypeFunctionGroup, TypeSwapPoint);
                foreach (var rackType in EffectsRackTypes)
                    MakeRackTypeGroup(item, rackType);
            }
        }

        private static FunctionGroup MakeRackTypeGroup(FunctionGroupSpecifier specifier, EffectsRackType rackType)
        {
            // For Dyn1 this builds "EffectsParams.Dyn1" holding "EffectsParams.Dyn1.L1" at Level1,
            // which holds "EffectsParams.Dyn1.L2" at Level2, which holds NoFunctionId as a
            // placeholder.
            var fn = new FunctionGroup(specifier.ToFunctionGroupId(GetFunctionGroupName(rackType)));
            var l1 = new FunctionGroup(specifier.ToFunctionGroupId(GetFunctionGroupName(rackType, ".L1")));
            var l2 = new FunctionGroup(specifier.ToFunctionGroupId(GetFunctionGroupName(rackType, ".L2")));
            fn.AddFunctionGroup(l1, PageSwapPoint);
            l1.AddFunctionGroup(l2, "Level2");
            l2.AddFunction(NoFunctionId);

            return fn;
        }

        protected override void BuildSelectionFunctions()
        {
            // One swapper per EffectSlot regular. It maps each rack type to its group name, such
            // as Dyn1 to "EffectsParams.Dyn1", with NoTypeFunctionGroup's id as the fallback.
            foreach (var item in AssignerRegularityHelper.AllRegulars(AssignerRegularity.EffectSlot))
            {
                new EffectSlotGroupSwapper(TopLevelFunctionGroupName, TypeSwapPoint, item,
                    NoTypeFunctionGroup.Id, EffectsRackTypes.ToDictionary(rackType => rackType, rackType => GetFunctionGroupName(rackType)));
            }
        }

        /// <summary>
        /// (Dyn1, "Main") gives "EffectsParams.Dyn1.L1.Main". This name is both the page group
        /// swapped in at Level1 and the parent that receives parameters at Level2.
        /// </summary>
        public static String GetPageSelectionFunctionGroupName(EffectsRackType effectsRackType, String pageName)
        { return GetFunctionGroupName(effectsRackType, ".L1." + pageName); }

        /// <summary>
        /// A page name plus the function index the parameter takes on that page; both appear in
        /// selection-function names and parameter group names.
        /// </summary>
        public class PageDetails
        {
            public String Name { get; set; }
            public int FunctionIndex { get; set; }
        }

        // for a main parameter that switches to alternate effects pages

        public static FunctionId MakePagedParamSelectionFunction(FunctionGroupSpecifier fnGroupSpecifier,
            EffectsRackType effectsRackType, String paramFnName, PageDetails[] selectIntoPages,
            GroupSelectionFunctionIntercancelSet intercancelSet = null, bool makePageSelectionFunctions = false)
        {
            // A caller-supplied set is used as is and never cached; otherwise the per-specifier
            // set in intercancelSets[1] is used, created on first use.
            var iixc = intercancelSet;
            if (iixc == null && !intercancelSets[1].TryGetValue(fnGroupSpecifier, out iixc))
            {
                iixc = new GroupSelectionFunctionIntercancelSet();
                intercancelSets[1].Add(fnGroupSpecifier, iixc);
            }

            // The name encodes every page: "Gain" with pages A/0 and B/1 becomes
            // "Select.Gain.A.I0.B.I1". With no pages it is just "Select.Gain" and the loop adds
            // nothing.
            FunctionId paramSelectId = new FunctionId(MakeParamSelectionFunctionName(paramFnName, selectIntoPages), fnGroupSpecifier.Regularity, fnGroupSpecifier.Regular, fnGroupSpecifier.Index);


            var selFn = new GroupSelectionFunction(paramSelectId, selectNames, iixc);

            foreach (var paramFn in selectIntoPages)
            {
                // make the indexed independent parameter selection function if not already made
                var effectFnId = fnGroupSpecifier.ToFunctionGroupId(GetParamFunctionGroupName(2, paramFnName, paramFn.FunctionIndex));
                // The parameter group's name holds only the parameter name and index, not the rack
                // type. Within one specifier, a group found here may therefore have been made for
                // another rack type, and it keeps that first rack type.
                var effectsFn = PRIRORA.UtilsLib.Singleton<GroupManager>.Instance.FindFunctionGroup(effectFnId);
                if (effectsFn == null)
                    new EffectFunctionGroup(effectFnId, effectsRackType)
                        .AddFunction(paramFnName, regularity: AssignerRegularity.Default, regular: 0, index: paramFn.FunctionIndex);

                // make the receiving page selection function group if not already provided
                var pageSelectionFnId = fnGroupSpecifier.ToFunctionGroupId(GetPageSelectionFunctionGroupName(effectsRackType, paramFn.Name));
                var pageSelectionFn = PRIRORA.UtilsLib.Singleton<GroupManager>.Instance.FindFunctionGroup(pageSelectionFnId);
                // The page group and its optional page selection function are made only when this
                // call creates the group. If the page already exists, makePageSelectionFunctions
                // has no effect for it.
                if (pageSelectionFn == null)
                {
                    new FunctionGroup(pageSelectionFnId)
                        .AddFunctionGroup(noParamsGroup, "Level2")
                        ;

                    GroupSelectionFunctionIntercancelSet iix;
                    if (!intercancelSets[0].TryGetValue(fnGroupSpecifier, out iix))
                    {
                        iix = new GroupSelectionFunctionIntercancelSet();
                        intercancelSets[0].Add(fnGroupSpecifier, iix);
                    }

                    // A page selection function named like "Select.EffectsParams.Dyn1.L1.Main"
                    // swaps this page into the rack-type group's Level1 point, using the
                    // intercancelSets[0] set that simple parameter selection functions of this
                    // specifier also use.
                    if (makePageSelectionFunctions)
                        new GroupSelectionFunction(new FunctionId(GetPageSelectionFunctionName(effectsRackType, paramFn.Name), fnGroupSpecifier.Regularity, fnGroupSpecifier.Regular, fnGroupSpecifier.Index), selectNames, iix)
                        .FunctionGroupSwapper.AddGroup(PageSwapPoint,
                        parentGroup: fnGroupSpecifier.ToFunctionGroupId(GetFunctionGroupName(effectsRackType)),
                            newContainedGroup: fnGroupSpecifier.ToFunctionGroupId(pageSelectionFnId.Name));
                }

                // For every page, this one selection function swaps the page's indexed parameter
                // group into that page's Level2 point, where noParamsGroup sits by default.
                selFn.FunctionGroupSwapper.AddGroup("Level2", parentGroup: pageSelectionFnId, newContainedGroup: effectFnId);
            }

            return paramSelectId;
        }

        // for independent parameters
        public static FunctionId MakeSimpleParamSelectionFunction(FunctionGroupSpecifier fnGroupSpecifier,
            EffectsRackType effectsRackType, String paramFnName, int paramFnIndex = 0)
        {
            // Unlike the paged variant, nothing is looked up: "EffectsParams.L2.<param>.I<index>"
            // and the L1 page group "EffectsParams.L1.<param>.I<index>" that holds it are always
            // constructed.
            FunctionGroup effectsFn = new EffectFunctionGroup(fnGroupSpecifier.ToFunctionGroupId(GetParamFunctionGroupName(2, paramFnName, paramFnIndex)), effectsRackType)
                .AddFunction(paramFnName, regularity: AssignerRegularity.Default, regular: 0, index: paramFnIndex);

            FunctionGroup pageFn = new FunctionGroup(fnGroupSpecifier.ToFunctionGroupId(GetParamFunctionGroupName(1, paramFnName, paramFnIndex)))
                .AddFunctionGroup(effectsFn);

            // Named as a single Default page, so "Gain" at index 2 gives "Select.Gain.Default.I2".
            FunctionId paramSelectId = new FunctionId(
                MakeParamSelectionFunctionName(paramFnName, new PageDetails { Name = "Default", FunctionIndex = paramFnIndex }), fnGroupSpecifier.Regularity, fnGroupSpecifier.Regular, fnGroupSpecifier.Index);

            GroupSelectionFunctionIntercancelSet iix;
            if (!intercancelSets[0].TryGetValue(fnGroupSpecifier, out iix))
            {
                iix = new GroupSelectionFunctionIntercancelSet();
                intercancelSets[0].Add(fnGroupSpecifier, iix);
            }

            // Selecting it swaps the L1 page into the rack-type group's Level1 point, where a page
            // would otherwise go.
            new GroupSelectionFunction(paramSelectId, selectNames, iix)
                .FunctionGroupSwapper.AddGroup(PageSwapPoint,
                parentGroup: fnGroupSpecifier.ToFunctionGroupId(GetFunctionGroupName(effectsRackType)), newContainedGroup: fnGroupSpecifier.ToFunctionGroupId(pageFn.Id.Name));

            return paramSelectId;
        }

        public static String GetPageSelectionFunctionName(EffectsRackType effectsRackType, String pageName)
            => "Select." + GetPageSelectionFunctionGroupName(effectsRackType, pageName);

        private static String MakeParamSelectionFunctionName(String paramFnName, params PageDetails[] pages)
        {
            // Appends ".<Name>.I<index>" per page to "Select.<param>"; through params a single
            // PageDetails can be passed directly.
            var builder = new StringBuilder("Select." + paramFnName);
            foreach (var d in pages)
                builder.Append("." + d.Name + ".I" + d.FunctionIndex.ToString());
            return builder.ToString();
        }

        public static String GetFunctionGroupName(EffectsRackType type, String suffix = null)
            => TopLevelFunctionGroupName + "." + type.ToString() + (suffix ?? String.Empty);

        private static String GetParamFunctionGroupName(int level, String paramFnName, int functionIndex) 
            => TopLevelFunctionGroupName + ".L" + level.ToString() + "." + paramFnName + ".I" + functionIndex.ToString();
    }
}
