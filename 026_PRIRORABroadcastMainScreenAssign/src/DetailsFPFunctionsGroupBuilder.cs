using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// What the bay's detail function panel builders (the path's, BayFunctionPanelFunctionsGroups, and the FX
    /// slot's, FxFunctionPanelFunctionsGroups) share: the blank section and page a panel shows when it has nothing
    /// to show, and the strips of its pages. A strip is one function group of UISizes.FunctionPanelGroupSize
    /// functions, in the order of the function panel's controls: title, top switch and its label, encoder, encoder
    /// press and the encoder's label, the encoder press label and the fader backstop (each where the options have
    /// them), bottom left switch and its label, bottom right switch and its label. A strip's bottom left switch
    /// selects its page, its bottom right switch pages through the buses when it has a paging function; a strip
    /// with a paging function is a bus page group, so the bus indexes of its functions follow the paging.
    /// </summary>
    public abstract class DetailsFPFunctionsGroupBuilder : GroupBuilder
    {
        private static readonly object blankLock = new object();
        private static FunctionGroup bayBlankFPSectionFunctionGroup;
        private static FunctionGroup bayBlankFPPageFunctionGroup;

        /// <summary>The blank section ("BayFPBlankFunctionsSection"): its one page is the blank page.</summary>
        public static FunctionGroup BayBlankFPSectionFunctionGroup
        {
            get { BuildBlankGroups(); return bayBlankFPSectionFunctionGroup; }
        }

        /// <summary>The blank page ("BayFPBlankFunctionsPage"): sixteen strips of no functions.</summary>
        public static FunctionGroup BayBlankFPPageFunctionGroup
        {
            get { BuildBlankGroups(); return bayBlankFPPageFunctionGroup; }
        }

        /// <summary>
        /// The blank bay functions ("BayFPBlankFunctions", which the flip and follow assigner gives a bay with no
        /// path or FX slot) holding the blank section, built once for all the builders.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            BuildBlankGroups();
        }

        private static void BuildBlankGroups()
        {
            lock (blankLock)
            {
                if (bayBlankFPSectionFunctionGroup != null)
                {
                    return;
                }
                FunctionGroupSpecifier blank = new FunctionGroupSpecifier(AssignerRegularity.BayDisplayGroup, 0, 0);
                FunctionGroup page = new FunctionGroup(blank.ToFunctionGroupId("BayFPBlankFunctionsPage"));
                for (int strip = 0; strip < 16; strip++)
                {
                    page.AddFunctionGroup(GetNoFunctionGroup(UISizes.FunctionPanelGroupSize));
                }
                FunctionGroup section = new FunctionGroup(blank.ToFunctionGroupId("BayFPBlankFunctionsSection"));
                section.AddFunctionGroup(page);
                new FunctionGroup(blank.ToFunctionGroupId("BayFPBlankFunctions")).AddFunctionGroup(section, "Section");
                bayBlankFPPageFunctionGroup = page;
                bayBlankFPSectionFunctionGroup = section;
            }
        }

        /// <summary>
        /// A strip with a title and an encoder (with its label, or the legend given, and a fader backstop when one is
        /// named).
        /// </summary>
        protected FunctionGroup CreateStripEncoderFunctionGroup(FunctionGroupId stripId, string title, string encoderFunctionName,
            AssignerRegularity? regularity, int? regular, int? index, AssignerFunctionLocation location,
            NetworkFunctionId pageSelectId = null, string backstopFunctionName = null, string encoderPressFunctionName = null,
            string topSwitchFunctionName = null, PagingFunction pagingFunction = null, string encoderLegend = null)
        {
            return CreateStrip(stripId, TitleId(title), topSwitchFunctionName, encoderFunctionName, encoderPressFunctionName,
                backstopFunctionName, regularity, regular, index, location, pageSelectId, pagingFunction, TitleId(encoderLegend));
        }

        /// <summary>As above, with a function (a label the path shows) as the title.</summary>
        protected FunctionGroup CreateStripEncoderFunctionGroup(FunctionGroupId stripId, NetworkFunctionId title, string encoderFunctionName,
            AssignerRegularity? regularity, int? regular, int? index, AssignerFunctionLocation location,
            NetworkFunctionId pageSelectId = null, string backstopFunctionName = null, string encoderPressFunctionName = null,
            string topSwitchFunctionName = null, PagingFunction pagingFunction = null, string encoderLegend = null)
        {
            return CreateStrip(stripId, title, topSwitchFunctionName, encoderFunctionName, encoderPressFunctionName,
                backstopFunctionName, regularity, regular, index, location, pageSelectId, pagingFunction, TitleId(encoderLegend));
        }

        /// <summary>A strip with a title and a top switch (with its label).</summary>
        protected FunctionGroup CreateStripTopSwitchFunctionGroup(FunctionGroupId stripId, string title, string switchFunctionName,
            AssignerRegularity? regularity, int? regular, int? index, AssignerFunctionLocation location,
            NetworkFunctionId pageSelectId = null, PagingFunction pagingFunction = null, string encoderFunctionName = null)
        {
            return CreateStrip(stripId, TitleId(title), switchFunctionName, encoderFunctionName, null, null,
                regularity, regular, index, location, pageSelectId, pagingFunction);
        }

        /// <summary>As above, with a function (a label the path shows) as the title.</summary>
        protected FunctionGroup CreateStripTopSwitchFunctionGroup(FunctionGroupId stripId, NetworkFunctionId title, string switchFunctionName,
            AssignerRegularity? regularity, int? regular, int? index, AssignerFunctionLocation location,
            NetworkFunctionId pageSelectId = null, PagingFunction pagingFunction = null, string encoderFunctionName = null)
        {
            return CreateStrip(stripId, title, switchFunctionName, encoderFunctionName, null, null,
                regularity, regular, index, location, pageSelectId, pagingFunction);
        }

        /// <summary>
        /// A strip with a title, a top switch and an encoder, each with its label; the encoder is on the switch's
        /// function unless an encoder function is named.
        /// </summary>
        protected FunctionGroup CreateStripTopSwitchAndEncoderFunctionGroup(FunctionGroupId stripId, string title, string switchFunctionName,
            string encoderFunctionName, AssignerRegularity? regularity, int? regular, int? index, AssignerFunctionLocation location,
            NetworkFunctionId pageSelectId = null, PagingFunction pagingFunction = null)
        {
            return CreateStrip(stripId, TitleId(title), switchFunctionName, encoderFunctionName ?? switchFunctionName, null, null,
                regularity, regular, index, location, pageSelectId, pagingFunction);
        }

        private static FunctionId TitleId(string title)
        {
            return string.IsNullOrEmpty(title) ? null : CommonFunctionStore.GetDisplayFunctionId(title);
        }

        private FunctionGroup CreateStrip(FunctionGroupId stripId, FunctionId title, string topSwitchFunctionName, string encoderFunctionName,
            string encoderPressFunctionName, string backstopFunctionName, AssignerRegularity? regularity, int? regular, int? index,
            AssignerFunctionLocation location, NetworkFunctionId pageSelectId, PagingFunction pagingFunction, FunctionId encoderLegend = null)
        {
            FunctionGroup strip = pagingFunction == null ? new FunctionGroup(stripId) : new BusPageFunctionGroup(stripId, pagingFunction);
            NetworkFunctionId Function(string name) => name == null ? null
                : new NetworkFunctionId(name, regularity ?? stripId.Regularity, regular ?? stripId.Regular, index ?? stripId.Index, location);

            AddOrNone(strip, title);
            AddWithLabel(strip, Function(topSwitchFunctionName));
            NetworkFunctionId encoder = Function(encoderFunctionName);
            AddOrNone(strip, encoder);
            AddOrNone(strip, Function(encoderPressFunctionName));
            AddOrNone(strip, encoderLegend ?? Label(encoder));
            if (Options.Options.HasFunctionPanelGroupEncoderPressLabels)
            {
                AddOrNone(strip, Label(Function(encoderPressFunctionName)));
            }
            if (Options.Options.HasBackstopPfl)
            {
                AddOrNone(strip, Function(backstopFunctionName));
            }
            AddWithLabel(strip, pageSelectId);
            AddWithLabel(strip, pagingFunction == null ? null : new NetworkFunctionId(pagingFunction.Id, AssignerFunctionLocation.Local));
            return strip;
        }

        private static FunctionId Label(NetworkFunctionId function)
        {
            return function == null ? null
                : CommonFunctionStore.GetLegendFunctionId(function.Name, function.Regularity, function.Regular, function.Index, function.Location);
        }

        private static void AddWithLabel(FunctionGroup strip, NetworkFunctionId function)
        {
            AddOrNone(strip, function);
            AddOrNone(strip, Label(function));
        }

        private static void AddOrNone(FunctionGroup strip, FunctionId function)
        {
            if (function == null)
            {
                strip.AddFunction(NoFunctionId);
            }
            else if (function is NetworkFunctionId networkFunction)
            {
                strip.AddFunction(networkFunction);
            }
            else
            {
                strip.AddFunction(function);
            }
        }
    }
}
