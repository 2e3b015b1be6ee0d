/*
 * Builds the strip function-panel assignment tree. For each layerable path specifier it creates
 * nested function groups in the order Functions, Section, SubSection, Page, and each page holds
 * twelve slots. A slot holds either a named function or NoFunctionId. BuildFunctionGroups first
 * creates a blank stub and a set of shared title-only pages, then builds each path, attaching a
 * shared placeholder wherever the path lacks a feature. AddPage, run from BuildHelperFunctions,
 * fills dataMap with one paging function per bus routing destination; the Config section reads
 * that map, so AddPage must run before the per-path build. Pages reach each other through PanPage
 * select functions named by id, forming rings between subsections and pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.Functions;
using PRIRORA.GraphicsAssignerLib.Query;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;
using PRIRORA.DawControl.Assigner;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.FrontPanel.Shared.Query;
using PRIRORA.GraphicsAssignerLib.Groups;
using PRIRORA.AssignerGroups.GenericFunction;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// Holds two kinds of per-instance state. The first is the shared placeholder and blank pages
    /// set while function groups are built. The second is the bus paging map set while helper
    /// functions are built. The static members are name tables and precomputed specifier lists, not
    /// built groups.
    /// </summary>
    public class StripFunctionPanelFunctionsGroups : GroupBuilder
    {
        #region Private constants

        /// <summary>
        /// Number of dynamics units per strip. It sizes the three per-unit title arrays below and
        /// bounds the unit loop in ShowMemory. That loop indexes url, reasonPosition and parentPath
        /// with the same counter, so each of those tables must hold at least this many names.
        /// </summary>
        private const int childId = 2;

        /// <summary>
        /// Shared Delay title-only page built by ShowMemory. It is attached in place of a real
        /// delay page for every path without delay, so one instance hangs under many paths.
        /// </summary>
        private FunctionGroup variableCount;
        /// <summary>
        /// Shared EQ band title-only page. It is attached to each of the four band subsections of
        /// any path that has no EQ.
        /// </summary>
        private FunctionGroup keywordsHandle;
        /// <summary>
        /// Shared EQ filters title-only page. It is the filters subsection's only child when the
        /// path has no EQ.
        /// </summary>
        private FunctionGroup keywordsCount;
        /// <summary>
        /// Shared Panner title-only page. It is placed under the Panner.Panner subsection of paths
        /// without pan.
        /// </summary>
        private FunctionGroup handlerSet;
        /// <summary>
        /// Shared Insert title-only page, attached for paths without a single insert.
        /// </summary>
        private FunctionGroup managerDisposed;
        /// <summary>
        /// Shared View title-only page. Every non-static path attaches it unconditionally under its
        /// RoutingView subsection.
        /// </summary>
        private FunctionGroup versionHeader;
        /// <summary>
        /// Shared PathEvents title-only page, attached for paths without path event control.
        /// </summary>
        private FunctionGroup valuesDisposed;
        /// <summary>
        /// Blank page from GetNoFunctionGroup. DisposeStub creates it and hangs it at the bottom of
        /// the blank stub, and the panner code later adds it as the "Page" child of all four panner
        /// subsections. Both uses need DisposeStub to have run first, which BuildFunctionGroups
        /// ensures by calling it before UpdateServer.
        /// </summary>
        private FunctionGroup outputInitialized;
        /// <summary>
        /// Maps each bus routing destination regularity to the paging function AddPage created for
        /// it. The Config section reads it with the indexer, which throws KeyNotFoundException if
        /// AddPage skipped that regularity or has not run yet.
        /// </summary>
        private readonly Dictionary<AssignerRegularity, PagingFunction>
            dataMap = new Dictionary<AssignerRegularity, PagingFunction>();
        /// <summary>
        /// Comp title-only pages, one per dynamics unit. Index 0 and 1 hold units 1 and 2.
        /// </summary>
        private readonly FunctionGroup[] rootPath = new FunctionGroup[childId];
        /// <summary>
        /// Gate title-only pages per dynamics unit, indexed the same way as rootPath.
        /// </summary>
        private readonly FunctionGroup[] lockInitialized = new FunctionGroup[childId];
        /// <summary>
        /// DeEsser title-only pages per dynamics unit, indexed the same way as rootPath.
        /// </summary>
        private readonly FunctionGroup[] nextGenerator = new FunctionGroup[childId];

        /// <summary>
        /// Title text for the Fader1 page. It is passed without a colour to GetDisplayFunctionId at
        /// slot 0.
        /// </summary>
        private const string keywordsCache = "Fader";
        /// <summary>
        /// Title text for the Fader2 page, shown in FaderMute colour.
        /// </summary>
        private const string nameDisposed = "2nd Gain";
        /// <summary>
        /// Title text shared by the Automix Weight and Depth pages.
        /// </summary>
        private const string windowID = "Automix";
        /// <summary>
        /// Used twice: as the delay title text (on the real page and the placeholder), and at slot
        /// 3 of the real delay page as the name of the delay control function.
        /// </summary>
        private const string firstAddress = "Delay";
        /// <summary>
        /// Title text for the EQ band placeholder. Real band pages build their own "EQ n" titles
        /// instead.
        /// </summary>
        private const string rootReason = "EQ";
        /// <summary>
        /// Title text for both real filter pages and the filters placeholder, in EQFilter colour.
        /// </summary>
        private const string dataID = "Filters";
        /// <summary>
        /// Title text for all real panner pages and the panner placeholder, both in FaderMute
        /// colour.
        /// </summary>
        private const string nameSet = "Panner";
        /// <summary>
        /// Title text for the real insert page and its placeholder, in Insert colour.
        /// </summary>
        private const string parentOptions = "Insert";
        /// <summary>
        /// Title text for the input pages. Trim, Balance and SurroundTrim pages show it in
        /// FaderMute colour; the Mic page shows it in InBalance colour.
        /// </summary>
        private const string previousName = "Input";
        /// <summary>
        /// Title text for the input Routes page, in Routes colour.
        /// </summary>
        private const string previousVersion = "Routes";
        /// <summary>
        /// Title text for the View placeholder. No colour is passed, so the Unknown default
        /// applies.
        /// </summary>
        private const string nodeCount = "View";
        /// <summary>
        /// Title text for the PathEvents pages, real and placeholder.
        /// </summary>
        private const string currentColor = "Events";

        #endregion

        #region Group specifiers

        /// <summary>
        /// Specifiers of every layerable path whose regularity has no static quick control
        /// assignment, flattened across all specifiers each regularity yields. The static
        /// initializer computes it once, so it reflects PathRegularityConfig as it stands when the
        /// type is first used. UpdateServer iterates a wider set that also includes static quick
        /// control paths, so this array covers only part of the paths that get groups.
        /// </summary>
        private static readonly
            FunctionGroupSpecifier[]
            handlerCount =
                PathRegularityConfig.AllLayerablePathRegularities
                                   .Where(captionSet => !PathRegularityConfig.HasStaticQuickControlAssignment(captionSet))
                                   .SelectMany(captionSet => GetFunctionGroupSpecifiers(captionSet))
                                   .ToArray();

        /// <summary>
        /// Bus routing destination regularities, materialized once. AddPage and the Config section
        /// of UpdateServer therefore walk the same sequence in the same order.
        /// </summary>
        private static readonly AssignerRegularity[] parentUri = PathRegularityConfig.AllBusRoutingDestRegularities.ToArray();
        /// <summary>
        /// Comp display names per dynamics unit. The index is the zero-based unit counter, so
        /// url[0] is shown for unit 1.
        /// </summary>
        private static readonly string[] url = { "Comp 1", "Comp 2" };
        /// <summary>
        /// Gate display names per dynamics unit, indexed like url.
        /// </summary>
        private static readonly string[] reasonPosition = { "Gate 1", "Gate 2" };
        /// <summary>
        /// DeEsser display names per dynamics unit, indexed like url.
        /// </summary>
        private static readonly string[] parentPath = { "DeEsser 1", "DeEsser 2" };

        #endregion

        /// <summary>
        /// Exposes the precomputed specifiers of non-static layerable paths, the set whose strip
        /// function-panel groups are treated as swappable.
        /// </summary>
        public static FunctionGroupSpecifier[] SwappableStripFpFunctionGroupSpecifiers
        {
            get
            {
                // Returns the field itself, so every caller gets the same array instance rather
                // than a copy.
                return handlerCount;
            }
        }

        #region Private Methods

        /// <summary>
        /// Left empty: this builder adds no control groups, only function groups, paging helpers
        /// and, with DAW control, a selection swapper.
        /// </summary>
        protected override void BuildControlGroups() { }

        /// <summary>
        /// DisposeStub has to come first. It sets outputInitialized, which UpdateServer hangs under
        /// the panner subsections, and it builds the blank section and subsection that UpdateServer
        /// refers to by id.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            // Creates the blank chain and the blank page before any path is built.
            DisposeStub();
            // Builds the shared placeholders through ShowMemory, then every path tree.
            UpdateServer();
        }

        /// <summary>
        /// Fills dataMap with one registered paging function per bus destination. The per-path
        /// Config section looks these up, so this must happen before that section is built.
        /// </summary>
        protected override void BuildHelperFunctions()
        {
            AddPage();
        }

        /// <summary>
        /// Does nothing unless the options enable DAW control.
        /// </summary>
        protected override void BuildSelectionFunctions()
        {
            if (Options.Options.HasDawControl)
            {
                // Passes the specifiers of DAW control paths to DawGroupHelper for the page
                // swapper. The filter here is IsDawControlPath, not the static-assignment test
                // used for handlerCount.
                DawGroupHelper.BuildDawPathStripFunctionPanelGroupSwapper(
                    PathRegularityConfig.AllLayerablePathRegularities
                                       .Where(captionSet => PathRegularityConfig.IsDawControlPath(captionSet))
                                       .SelectMany(captionSet => GetFunctionGroupSpecifiers(captionSet))
                                       .ToArray());
            }
        }

        /// <summary>
        /// Builds the blank chain StripFPBlankFunctions, Section, SubSection and blank page, all on
        /// the BlankPath specifier with zero indexes. UpdateServer refers to the section by id for
        /// every path without a static quick control assignment. It refers to the subsection by id
        /// for static paths that are not DAW control paths. The id strings here and there must
        /// therefore match exactly.
        /// </summary>
        private void DisposeStub()
        {
            // Create function group specifier
            FunctionGroupSpecifier ws = new FunctionGroupSpecifier(AssignerRegularity.BlankPath, 0, 0);

            // Every id in this stub comes from the same BlankPath specifier, so each exists once,
            // not once per path.
            FunctionGroup functionGroup =
                new FunctionGroup(ws.ToFunctionGroupId ("StripFPBlankFunctions"));

            FunctionGroup functionPartition =
                new FunctionGroup(ws.ToFunctionGroupId ("StripFPBlankFunctionsSection"));

            // Each level is attached to its parent as soon as it exists, giving a single linear
            // chain four groups deep.
            functionGroup.AddFunctionGroup(functionPartition);

            FunctionGroup subStore =
                new FunctionGroup(ws.ToFunctionGroupId ("StripFPBlankFunctionsSubSection"));

            functionPartition.AddFunctionGroup(subStore);

            // The blank page is kept in a field as well as attached here, because UpdateServer
            // reuses the same object under every path's panner subsections.
            outputInitialized =
                GetNoFunctionGroup(
                    UISizes.FunctionPanelGroupSize);

            subStore.AddFunctionGroup (outputInitialized);
        }

        /// <summary>
        /// Fills a page as title-only. Slot 0 is a display function showing the given text in the
        /// given LED colour, Unknown when omitted. Slots 1 to 11 are NoFunctionId, making twelve
        /// entries, the same count the hand-built pages in this class fill in. ShowMemory uses it
        /// for the shared placeholders and UpdateServer uses it for the Config title page.
        /// </summary>
        private void DisconnectPartition(FunctionGroup cueSet,
            string urlInitialized,
            LedColourType generatorID = LedColourType.Unknown)
        {
            // Title first, so the display sits at slot 0 like the title on every real page.
            cueSet.AddFunction(CommonFunctionStore.GetDisplayFunctionId(urlInitialized, generatorID));
            // The eleven blanks keep the remaining positions filled, so a placeholder occupies the
            // same twelve slots as a real page of that subsection.
            cueSet.AddFunction (NoFunctionId);
            cueSet.AddFunction (NoFunctionId);
            cueSet.AddFunction (NoFunctionId);
            cueSet.AddFunction (NoFunctionId);
            cueSet.AddFunction (NoFunctionId);
            cueSet.AddFunction (NoFunctionId);
            cueSet.AddFunction (NoFunctionId);
            cueSet.AddFunction (NoFunctionId);
            cueSet.AddFunction (NoFunctionId);
            cueSet.AddFunction (NoFunctionId);
            cueSet.AddFunction (NoFunctionId);

        }

        /// <summary>
        /// Builds the shared title-only placeholders into fields. All use the BlankPath specifier,
        /// so each exists once whatever the path, and UpdateServer attaches these same objects to
        /// every path missing the feature. A second call would replace the fields with new objects,
        /// and paths built earlier would keep pointing at the old ones.
        /// </summary>
        private void ShowMemory()
        {
            FunctionGroupSpecifier ws =
                new FunctionGroupSpecifier(AssignerRegularity.BlankPath, 0, 0);

            // Create titles
            variableCount =
                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Delay.TitleOnly"));

            // Delay placeholder, shown in Delay colour.
            DisconnectPartition(variableCount, firstAddress, LedColourType.Delay);

            keywordsHandle =
                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.EQ.Bands.TitleOnly"));

            // EQ band placeholder, titled with the plain "EQ" text rather than a numbered band.
            DisconnectPartition(keywordsHandle, rootReason, LedColourType.EQBands);

            keywordsCount =
                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.EQ.Filters.TitleOnly"));

            // EQ filters placeholder, in EQFilter colour.
            DisconnectPartition(keywordsCount, dataID, LedColourType.EQFilter);

            // Builds one Comp, Gate and DeEsser placeholder per dynamics unit. Unit index 0 gives
            // captionSet 1, so the id is "StripFPPage.Dynamics.Comp1.TitleOnly" and the text is
            // "Comp 1" from url[0].
            for (int multicastID = 0; multicastID < childId; multicastID++)
            {
                // One-based unit number used only in the ids; the name tables are read with the
                // zero-based counter.
                int captionSet = multicastID + 1;

                rootPath[multicastID] =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Dynamics.Comp" + captionSet.ToString() + ".TitleOnly"));

                DisconnectPartition(rootPath[multicastID], url[multicastID], LedColourType.Comp);

                lockInitialized[multicastID] =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Dynamics.Gate" + captionSet.ToString() + ".TitleOnly"));

                DisconnectPartition(lockInitialized[multicastID], reasonPosition[multicastID], LedColourType.Gate);

                nextGenerator[multicastID] =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Dynamics.DeEsser" + captionSet.ToString() + ".TitleOnly"));

                DisconnectPartition(nextGenerator[multicastID], parentPath[multicastID], LedColourType.DeEsser);
            }

            // Panner placeholder, in FaderMute colour like the real panner title.
            handlerSet =
                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Panner.Panner.TitleOnly"));

            DisconnectPartition(handlerSet, nameSet, LedColourType.FaderMute);

            // Insert placeholder, in Insert colour.
            managerDisposed =
                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Insert.Insert.TitleOnly"));

            DisconnectPartition(managerDisposed, parentOptions, LedColourType.Insert);

            // View placeholder, used by the RoutingView subsection of every non-static path.
            versionHeader =
                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Insert.View.TitleOnly"));

            // No colour argument, so the View title falls back to LedColourType.Unknown.
            DisconnectPartition(versionHeader, nodeCount);

            // PathEvents placeholder, for paths without path event control.
            valuesDisposed =
                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.PathEvents.TitleOnly"));

            // Uses DeEsser colour, the same colour as the real PathEvents title built in
            // UpdateServer.
            DisconnectPartition(valuesDisposed, currentColor, LedColourType.DeEsser);


        }

        /// <summary>
        /// Builds the per-path trees. It calls ShowMemory first so the shared placeholders exist,
        /// then loops over every specifier of every layerable regularity. Each path gets a top
        /// group, a Path-Fader page and query pages. After that, a static path gets only a static
        /// or DAW section. Any other path gets fader, delay, EQ, dynamics, panner, insert, input,
        /// config (with bus routing), routing view and path event sections. Each feature is gated
        /// by a PathRegularityConfig test, and a failed test attaches the matching shared
        /// placeholder instead of building real pages.
        /// </summary>
        private void UpdateServer()
        {
            // Must run before the loop: the placeholder fields it sets are read inside the loop,
            // and they are null until then.
            ShowMemory ();

            // Unlike handlerCount, this loop includes static quick control paths; those take the
            // static branch further down.
            foreach (FunctionGroupSpecifier ws in PathRegularityConfig.AllLayerablePathRegularities.SelectMany(captionSet => GetFunctionGroupSpecifiers(captionSet)))
            {
                // Carries the current specifier into DisposeStore by ref. Assigning the struct's
                // only field makes the local definitely assigned, so it can be passed by ref.
                MenuOptions menuOptions;
                menuOptions.captionSet = ws;

                AssignerRegularity nextAddress = ws.Regularity;
                // Decides whether the "In" toggles on this path use the "/Activate" variant, e.g.
                // "DelayIn/Activate" instead of "DelayIn". The automix, delay, filter, EQ, Comp
                // and Gate toggles follow it; the DeEsser toggle does not.
                bool forHandler = PathRegularityConfig.HasBlockActivate(nextAddress);

                // Top-level group for the path. It gets one section here: either the static
                // section or the shared blank section.
                FunctionGroup selector =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPFunctions.Path"));

                FunctionGroupId panView;

                // The same test is repeated further down to decide which sections are built for
                // this path.
                if (PathRegularityConfig.HasStaticQuickControlAssignment (nextAddress))
                {
                    // Attaches by id the static section that is constructed later in this same
                    // iteration as initManager. The string "StripFPSection.Static" must stay
                    // identical in both places.
                    panView = ws.ToFunctionGroupId ("StripFPSection.Static");

                    selector.AddFunctionGroup(panView);
                }
                else
                {
                    // Refers by id to the blank section from DisposeStub. The BlankPath regularity
                    // and zero indexes repeat DisposeStub's specifier so the id resolves to that
                    // group.
                    selector.AddFunctionGroup ("StripFPBlankFunctionsSection", AssignerRegularity.BlankPath, 0, 0, "Section");
                }

                // Path-Fader chain of Functions, Section, SubSection and Page, built for every
                // path whatever its features.
                FunctionGroup windowSet =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPFunctions.Path-Fader"));

                FunctionGroup functionSelector =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.Path-Fader"));

                windowSet.AddFunctionGroup(functionSelector);

                FunctionGroup partitionView =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Path-Fader"));

                functionSelector.AddFunctionGroup(partitionView);

                FunctionGroup storeStore =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Path-Fader"));

                // Page layout: label at slot 0 and fader gain at slot 3, both on the text monitor.
                // Slot 7 holds backstop PFL when the path has AFL/PFL; every other position is
                // blank.
                storeStore.AddFunction("PathLabel", asc: AssignerFunctionLocation.OnlyTextMonitor);
                storeStore.AddFunction (NoFunctionId);
                storeStore.AddFunction (NoFunctionId);
                storeStore.AddFunction ("FaderGain", asc: AssignerFunctionLocation.OnlyTextMonitor);
                storeStore.AddFunction (NoFunctionId);
                storeStore.AddFunction (NoFunctionId);
                storeStore.AddFunction (NoFunctionId);

                // Either branch adds exactly one entry, so the four blanks after it stay at
                // positions 8 to 11.
                if (PathRegularityConfig.HasAflPfl (nextAddress))
                {
                    storeStore.AddFunction("BackstopPFL", asc: AssignerFunctionLocation.OnlyTextMonitor);
                }
                else
                {
                    storeStore.AddFunction (NoFunctionId);
                }

                storeStore.AddFunction (NoFunctionId);
                storeStore.AddFunction (NoFunctionId);
                storeStore.AddFunction (NoFunctionId);
                storeStore.AddFunction (NoFunctionId);
                partitionView.AddFunctionGroup (storeStore);

                // Query fader chain. Its page is a QueryFunctionGroup bound to the QueryManager
                // singleton and attached under the name "PageGain".
                FunctionGroup serverCache =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPFunctions.QueryFader"));

                FunctionGroup view =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.QueryFader"));

                serverCache.AddFunctionGroup(view);

                FunctionGroup subView =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.QueryFader"));

                view.AddFunctionGroup(subView);

                QueryFunctionGroup store =
                    new QueryFunctionGroup(ws.ToFunctionGroupId ("StripFPPage.QueryFader.Gain"), Singleton<QueryManager>.Instance);

                subView.AddFunctionGroup(store, "PageGain");

                // Slots 0, 1 and 3 carry the label, query route-in and query gain functions;
                // positions 4 to 11 stay blank.
                store.AddFunction("PathLabel", AssignerRegularity.Queries, -1, asc: AssignerFunctionLocation.OnlyTextMonitor);
                store.AddFunction("QueryRouteInFunction()", child: -2, asc: AssignerFunctionLocation.OnlyTextMonitor);

                store.AddFunction (NoFunctionId);

                store.AddFunction("QueryGainFunction()", child: -2, asc: AssignerFunctionLocation.OnlyTextMonitor);

                store.AddFunction(NoFunctionId);
                store.AddFunction(NoFunctionId);
                store.AddFunction(NoFunctionId);
                store.AddFunction(NoFunctionId);
                store.AddFunction(NoFunctionId);
                store.AddFunction(NoFunctionId);
                store.AddFunction(NoFunctionId);
                store.AddFunction(NoFunctionId);

                // Query encoder chain; the loop below builds its pages.
                FunctionGroup regularView =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPFunctions.QueryEncoder"));

                FunctionGroup eventView =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.QueryEncoder"));

                regularView.AddFunctionGroup(eventView);

                FunctionGroup propertiesView =
                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.QueryEncoder"));

                eventView.AddFunctionGroup(propertiesView);

                // Two query pan functions, each getting a Gain and a non-Gain page, so four
                // QueryFunctionGroups are built. Their ids end in
                // "QueryPanLeftRightFunction()Gain", "QueryPanLeftRightFunction()",
                // "QueryPanWidthFunction()Gain" and "QueryPanWidthFunction()".
                string[] dataCue =
                {
                    "QueryPanLeftRightFunction()",
                    "QueryPanWidthFunction()"
                };
                // Only the first page created, the LeftRight Gain page, is attached to the
                // subsection as "QueryPage". The flag is cleared on first use, so this method does
                // not attach the other three.
                bool partitionCentre = true;
                for (int dataInfo = 0; dataInfo < dataCue.Length; ++dataInfo)
                {
                    string covarBoost = dataCue[dataInfo];
                    // Next function in the list, wrapping around. Index 0 gives
                    // "QueryPanWidthFunction()"; index 1 gives (1 + 1) % 2 = 0,
                    // "QueryPanLeftRightFunction()". Slot 4 uses it so the page select steps to
                    // the other pan function.
                    string maxCheck = dataCue[(dataInfo + 1) % dataCue.Length];

                    foreach (bool cueSet in new[] {true, false})
                    {
                        // The id joins the function name and an optional "Gain" suffix, so the two
                        // variants of one function get distinct ids.
                        QueryFunctionGroup boostCheck =
                            new QueryFunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Query." + covarBoost + (cueSet ? "Gain" : string.Empty), 0), Singleton<QueryManager>.Instance);

                        if (partitionCentre)
                        {
                            partitionCentre = false;

                            propertiesView.AddFunctionGroup(boostCheck, "QueryPage");
                        }

                        boostCheck.AddFunction("PathLabel", AssignerRegularity.Queries, -1, asc: AssignerFunctionLocation.OnlyTextMonitor);
                        boostCheck.AddFunction("QueryRouteInFunction()", child: -2, asc: AssignerFunctionLocation.OnlyTextMonitor);

                        boostCheck.AddFunction(NoFunctionId);

                        // The Gain variant shows query gain at slot 3; the other variant shows the
                        // pan function itself. Either way the page keeps twelve slots.
                        if (cueSet)
                        {
                            boostCheck.AddFunction("QueryGainFunction()", child: -2, asc: AssignerFunctionLocation.OnlyTextMonitor);
                        }
                        else
                        {
                            boostCheck.AddFunction(covarBoost, asc: AssignerFunctionLocation.OnlyTextMonitor);
                        }

                        // Slot 4 is a PanPage select for the other pan function, shown on the
                        // timer monitor.
                        boostCheck.AddFunction("PanPage." + maxCheck, AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);

                        boostCheck.AddFunction(NoFunctionId);
                        boostCheck.AddFunction(NoFunctionId);
                        boostCheck.AddFunction(NoFunctionId);

                        // Slots 8 and 10 carry colour functions named after the current pan
                        // function, e.g. "Colour.GainPage.QueryPanWidthFunction()" and
                        // "Colour.PanPage.QueryPanWidthFunction()".
                        string sysInit = $"Colour.GainPage.{covarBoost}";

                        boostCheck.AddFunction(sysInit, AssignerRegularity.PanPage, 0, -3, AssignerFunctionLocation.OnlyTimerMonitor);

                        boostCheck.AddFunction(NoFunctionId);

                        string artCheck = $"Colour.PanPage.{covarBoost}";

                        boostCheck.AddFunction(artCheck, AssignerRegularity.PanPage, 0, -3, AssignerFunctionLocation.OnlyTimerMonitor);

                        boostCheck.AddFunction(NoFunctionId);
                    }
                }

                // Second branch on the static quick control test. Static paths only get the static
                // section here; every other path gets all the processing sections below.
                if (PathRegularityConfig.HasStaticQuickControlAssignment(nextAddress))
                {
                    FunctionGroup initManager =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.Static"));

                    // DAW control paths get a subsection whose Normal page is attached as
                    // "dawFunctionPanelPageSwap". The MuteMode page is built from the same
                    // specifier, but its returned group is not kept, so this method attaches
                    // nothing for it.
                    if (PathRegularityConfig.IsDawControlPath(nextAddress))
                    {
                        FunctionGroup outputCache =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.DawControl.SubSection"));

                        initManager.AddFunctionGroup(outputCache);

                        // Arguments are the page suffix, the slot 4 function, the slot 1 function
                        // and the slot 2 display text. Both calls pass the same name for slots 1
                        // and 4.
                        FunctionGroup textManager = DisposeStore("Normal", "VSel", "VSel", string.Empty, ref menuOptions);
                        DisposeStore("MuteMode", "MuteColour.VSel", "MuteColour.VSel", string.Empty, ref menuOptions);

                        outputCache.AddFunctionGroup(textManager, "dawFunctionPanelPageSwap");
                    }
                    else
                    {
                        // Static paths without DAW control reuse DisposeStub's blank subsection by
                        // id.
                        initManager.AddFunctionGroup("StripFPBlankFunctionsSubSection", AssignerRegularity.BlankPath, 0, 0);
                    }
                }
                else
                {
                    // These flags drive the page-select ring between Fader1, Fader2 and Automix:
                    // each page's slot 4 selects the next existing page in the order Fader1,
                    // Fader2, Automix, Fader1. For a path with a fader and automix but no second
                    // fader, Fader1 jumps to Automix and Automix jumps back to Fader1.
                    bool hasHandler = PathRegularityConfig.HasFader (nextAddress);
                    bool hasFunction = PathRegularityConfig.HasSecondFader (nextAddress);
                    bool hasDataSet = PathRegularityConfig.HasAutoMix (nextAddress);

                    // Fader section, with the Fader1 subsection attached as "SubSection".
                    FunctionGroup coreHandler =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.Fader"));

                    FunctionGroup configHandler =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Fader.Fader1"));

                    coreHandler.AddFunctionGroup(configHandler, "SubSection");

                    FunctionGroup setMemory =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Fader.Fader1.Fader1"));

                    configHandler.AddFunctionGroup(setMemory);

                    setMemory.AddFunction(CommonFunctionStore.GetDisplayFunctionId(keywordsCache));

                    // Slot 1 is momentary PFL on the timer monitor when the path has AFL/PFL.
                    if (PathRegularityConfig.HasAflPfl (nextAddress))
                    {
                        setMemory.AddFunction("Momentary.PFL", asc: AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else
                    {
                        setMemory.AddFunction (NoFunctionId);
                    }

                    setMemory.AddFunction (NoFunctionId);

                    // Same test as hasHandler. Slot 3 shows fader gain only when the path has a
                    // fader.
                    if (PathRegularityConfig.HasFader (nextAddress))
                    {
                        setMemory.AddFunction("FaderGain", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        setMemory.AddFunction (NoFunctionId);
                    }

                    // Slot 4 of Fader1 prefers Fader2 and falls back to Automix, following the
                    // ring.
                    if (hasFunction)
                    {
                        setMemory.AddFunction("SelectFunctionPanelFader.Fader2", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else if (hasDataSet)
                    {
                        setMemory.AddFunction("SelectFunctionPanelFader.Automix", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else
                    {
                        setMemory.AddFunction (NoFunctionId);
                    }

                    setMemory.AddFunction (NoFunctionId);
                    setMemory.AddFunction (NoFunctionId);

                    // Slot 7 backstop PFL, the same function the Path-Fader page puts at slot 7.
                    if (PathRegularityConfig.HasAflPfl (nextAddress))
                    {
                        setMemory.AddFunction("BackstopPFL", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        setMemory.AddFunction (NoFunctionId);
                    }

                    // Slot 8 is chosen in order. A path with solo-in-place gets the combined
                    // AFL/solo-in-place function on both monitors. Otherwise a path with AFL/PFL
                    // gets momentary AFL. A path with both gets only the combined function.
                    if (PathRegularityConfig.HasSoloInPlace (nextAddress))
                    {
                        setMemory.AddFunction("CombinedAFLSIP", asc: AssignerFunctionLocation.TextAndTimerMonitors);
                    }
                    else if (PathRegularityConfig.HasAflPfl (nextAddress))
                    {
                        setMemory.AddFunction("Momentary.AFL", asc: AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else
                    {
                        setMemory.AddFunction (NoFunctionId);
                    }

                    setMemory.AddFunction (NoFunctionId);
                    // Slot 10 fader mute is added unconditionally, so every non-static path's
                    // Fader1 page has it.
                    setMemory.AddFunction("FaderMute", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    setMemory.AddFunction (NoFunctionId);

                    // Fader2 subsection and page. The page title is "2nd Gain" in FaderMute
                    // colour.
                    FunctionGroup getHelper =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Fader.Fader2"));

                    FunctionGroup serverProperties =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Fader.Fader2.Fader2"));

                    getHelper.AddFunctionGroup(serverProperties);

                    serverProperties.AddFunction(CommonFunctionStore.GetDisplayFunctionId(nameDisposed, LedColourType.FaderMute));
                    serverProperties.AddFunction (NoFunctionId);
                    serverProperties.AddFunction (NoFunctionId);

                    // Slot 3 holds the second fader's gain only when the path has one.
                    if (PathRegularityConfig.HasSecondFader (nextAddress))
                    {
                        serverProperties.AddFunction("FaderGain2", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        serverProperties.AddFunction (NoFunctionId);
                    }

                    // Slot 4 of Fader2 prefers Automix and falls back to Fader1, continuing the
                    // ring.
                    if (hasDataSet)
                    {
                        serverProperties.AddFunction("SelectFunctionPanelFader.Automix", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else if (hasHandler)
                    {
                        serverProperties.AddFunction("SelectFunctionPanelFader.Fader1", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else
                    {
                        serverProperties.AddFunction (NoFunctionId);
                    }

                    serverProperties.AddFunction (NoFunctionId);
                    serverProperties.AddFunction (NoFunctionId);
                    serverProperties.AddFunction (NoFunctionId);
                    serverProperties.AddFunction (NoFunctionId);
                    serverProperties.AddFunction (NoFunctionId);
                    serverProperties.AddFunction (NoFunctionId);
                    serverProperties.AddFunction (NoFunctionId);

                    // Automix subsection with the Weight page attached as "Page". The Depth page
                    // built after it has the same layout except at slot 3.
                    FunctionGroup updateMemory =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Fader.Automix"));

                    FunctionGroup panelSection =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Fader.Automix.Weight"));

                    updateMemory.AddFunctionGroup(panelSection, "Page");

                    panelSection.AddFunction(CommonFunctionStore.GetDisplayFunctionId(windowID, LedColourType.FaderMute));

                    if (PathRegularityConfig.HasAutoMix (nextAddress))
                    {
                        // Slot 1 is the automix member toggle, e.g. "AutoMixMemberIn/Activate"
                        // when forHandler is set.
                        panelSection.AddFunction("AutoMixMemberIn" + (forHandler ? "/Activate" : ""), asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        panelSection.AddFunction (NoFunctionId);
                    }

                    panelSection.AddFunction (NoFunctionId);

                    if (PathRegularityConfig.HasAutoMix (nextAddress))
                    {
                        panelSection.AddFunction("AutoMixMemberWeight", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        panelSection.AddFunction (NoFunctionId);
                    }

                    // Slot 4 of Automix goes back to Fader1, or to Fader2 when there is no first
                    // fader, closing the ring.
                    if (hasHandler)
                    {
                        panelSection.AddFunction("SelectFunctionPanelFader.Fader1", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else if (hasFunction)
                    {
                        panelSection.AddFunction("SelectFunctionPanelFader.Fader2", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else
                    {
                        panelSection.AddFunction (NoFunctionId);
                    }

                    panelSection.AddFunction (NoFunctionId);
                    panelSection.AddFunction (NoFunctionId);
                    panelSection.AddFunction (NoFunctionId);

                    // Slots 8 and 10 select the Weight and Depth pages; both are present only when
                    // the path has automix.
                    if (PathRegularityConfig.HasAutoMix (nextAddress))
                    {
                        panelSection.AddFunction("SelectFunctionPanelFader.Automix.Weight", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else
                    {
                        panelSection.AddFunction (NoFunctionId);
                    }

                    panelSection.AddFunction (NoFunctionId);

                    if (PathRegularityConfig.HasAutoMix (nextAddress))
                    {
                        panelSection.AddFunction("SelectFunctionPanelFader.Automix.Depth", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else
                    {
                        panelSection.AddFunction (NoFunctionId);
                    }

                    panelSection.AddFunction (NoFunctionId);

                    // Depth page, matching the Weight page slot for slot except slot 3, which
                    // shows the member slave depth.
                    FunctionGroup displayMemory =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Fader.Automix.Depth"));

                    displayMemory.AddFunction(CommonFunctionStore.GetDisplayFunctionId(windowID, LedColourType.FaderMute));

                    if (PathRegularityConfig.HasAutoMix (nextAddress))
                    {
                        displayMemory.AddFunction("AutoMixMemberIn" + (forHandler ? "/Activate" : ""), asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        displayMemory.AddFunction (NoFunctionId);
                    }

                    displayMemory.AddFunction (NoFunctionId);

                    if (PathRegularityConfig.HasAutoMix (nextAddress))
                    {
                        displayMemory.AddFunction("AutoMixMemberSlaveDepth", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        displayMemory.AddFunction (NoFunctionId);
                    }

                    if (hasHandler)
                    {
                        displayMemory.AddFunction("SelectFunctionPanelFader.Fader1", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else if (hasFunction)
                    {
                        displayMemory.AddFunction("SelectFunctionPanelFader.Fader2", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else
                    {
                        displayMemory.AddFunction (NoFunctionId);
                    }

                    displayMemory.AddFunction (NoFunctionId);
                    displayMemory.AddFunction (NoFunctionId);
                    displayMemory.AddFunction (NoFunctionId);

                    if (PathRegularityConfig.HasAutoMix (nextAddress))
                    {
                        displayMemory.AddFunction("SelectFunctionPanelFader.Automix.Weight", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else
                    {
                        displayMemory.AddFunction (NoFunctionId);
                    }

                    displayMemory.AddFunction (NoFunctionId);

                    if (PathRegularityConfig.HasAutoMix (nextAddress))
                    {
                        displayMemory.AddFunction("SelectFunctionPanelFader.Automix.Depth", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else
                    {
                        displayMemory.AddFunction (NoFunctionId);
                    }

                    displayMemory.AddFunction (NoFunctionId);

                    // Delay section. A path without delay gets the shared Delay placeholder;
                    // otherwise a real page is built.
                    FunctionGroup serverConfig =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.Delay"));

                    FunctionGroup displayConfig =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Delay.Delay"));

                    serverConfig.AddFunctionGroup(displayConfig);

                    if (!PathRegularityConfig.HasDelay (ws.Regularity))
                    {
                        displayConfig.AddFunctionGroup (variableCount);
                    }
                    else
                    {
                        FunctionGroup configState =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.AllPassDelay.Delay.Delay"));

                        displayConfig.AddFunctionGroup(configState);

                        // Real delay page: title at slot 0, toggle at slot 1, delay control at
                        // slot 3 and an optional all-pass jump at slot 4. Slots 8 and 10 pick time
                        // or distance mode.
                        configState.AddFunction(CommonFunctionStore.GetDisplayFunctionId(firstAddress, LedColourType.Delay));

                        configState.AddFunction(forHandler ? "DelayIn/Activate" : "DelayIn", asc: AssignerFunctionLocation.OnlyTextMonitor);

                        configState.AddFunction (NoFunctionId);

                        configState.AddFunction(firstAddress, asc: AssignerFunctionLocation.OnlyTextMonitor);

                        // Slot 4 leads to the all-pass subsection only when the path has all-pass;
                        // otherwise it is blank.
                        if (PathRegularityConfig.HasAllPass (ws.Regularity))
                        {
                            configState.AddFunction("SelectFunctionPanelAllPassSubSection", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                        }
                        else
                        {
                            configState.AddFunction (NoFunctionId);
                        }

                        configState.AddFunction (NoFunctionId);
                        configState.AddFunction (NoFunctionId);
                        configState.AddFunction (NoFunctionId);

                        configState.AddFunction("DelayModeTime", asc: AssignerFunctionLocation.OnlyTextMonitor);

                        configState.AddFunction (NoFunctionId);

                        configState.AddFunction("DelayModeDistance", asc: AssignerFunctionLocation.OnlyTextMonitor);

                        configState.AddFunction (NoFunctionId);
                    }

                    // EQ section, holding the Filters subsection as "SubSection". Band subsections
                    // are built by the loop below.
                    FunctionGroup viewConfig =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.EQ"));

                    FunctionGroup displayInfo =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.EQ.Filters"));

                    viewConfig.AddFunctionGroup(displayInfo, "SubSection");

                    // With EQ, the HPF and LPF pages share title, toggle and navigation. They
                    // differ only at slot 3: FilterFreq with child 1 for HPF, child 2 for LPF.
                    // Only the HPF page is attached to the subsection here.
                    if (PathRegularityConfig.HasEQ (ws.Regularity))
                    {
                        FunctionId partitionRegion = CommonFunctionStore.GetDisplayFunctionId(dataID, LedColourType.EQFilter);
                        // Slot 4 on both filter pages goes to band 1's subsection, starting the
                        // ring Filters, Band1, Band2, Band3, Band4, Filters. The next two ids fill
                        // slots 8 and 10, selecting the HPF and LPF pages.
                        FunctionId hPopUp = new FunctionId("SelectFunctionPanelEQBand1SubSection", AssignerRegularity.PanPage);
                        FunctionId gate1Up = new FunctionId("SelectFunctionPanelEQFiltersHPFPage", AssignerRegularity.PanPage);
                        FunctionId gate2UpSubSection = new FunctionId("SelectFunctionPanelEQFiltersLPFPage", AssignerRegularity.PanPage);

                        // HPF
                        FunctionGroup filter1Info =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.EQ.Filters.HPF"));

                        displayInfo.AddFunctionGroup(filter1Info, "Page");

                        filter1Info.AddFunction(partitionRegion);
                        filter1Info.AddFunction(forHandler ? "FilterIn/Activate" : "FilterIn", asc: AssignerFunctionLocation.OnlyTextMonitor);
                        filter1Info.AddFunction (NoFunctionId);

                        filter1Info.AddFunction("FilterFreq", asc: AssignerFunctionLocation.OnlyTextMonitor, child: 1);

                        filter1Info.AddFunction(hPopUp);
                        filter1Info.AddFunction (NoFunctionId);
                        filter1Info.AddFunction (NoFunctionId);
                        filter1Info.AddFunction (NoFunctionId);
                        filter1Info.AddFunction(gate1Up);
                        filter1Info.AddFunction (NoFunctionId);
                        filter1Info.AddFunction (gate2UpSubSection);
                        filter1Info.AddFunction (NoFunctionId);

                        // LPF
                        FunctionGroup filter2Info =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.EQ.Filters.LPF"));

                        filter2Info.AddFunction(partitionRegion);
                        filter2Info.AddFunction(forHandler ? "FilterIn/Activate" : "FilterIn", asc: AssignerFunctionLocation.OnlyTextMonitor);
                        filter2Info.AddFunction (NoFunctionId);

                        filter2Info.AddFunction("FilterFreq", asc: AssignerFunctionLocation.OnlyTextMonitor, child: 2);

                        filter2Info.AddFunction(hPopUp);
                        filter2Info.AddFunction (NoFunctionId);
                        filter2Info.AddFunction (NoFunctionId);
                        filter2Info.AddFunction (NoFunctionId);
                        filter2Info.AddFunction(gate1Up);
                        filter2Info.AddFunction (NoFunctionId);
                        filter2Info.AddFunction (gate2UpSubSection);
                        filter2Info.AddFunction (NoFunctionId);
                    }
                    else
                    {
                        // Without EQ, the filters subsection gets the shared filters placeholder.
                        displayInfo.AddFunctionGroup (keywordsCount);
                    }

                    // Four band subsections. The band number appears in the ids and is the child
                    // index for the band's EQ controls.
                    for (int band = 1; band <= 4; band++)
                    {
                        FunctionGroup displayPartition =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.EQ.Band" + band.ToString()));

                        if (PathRegularityConfig.HasEQ (ws.Regularity))
                        {
                            // Title "EQ 1" to "EQ 4" in EQBands colour, built from the band
                            // number.
                            FunctionId variableSection = CommonFunctionStore.GetDisplayFunctionId("EQ " + band.ToString(), LedColourType.EQBands);
                            // Next subsection in the EQ ring. Band 2 gives
                            // "SelectFunctionPanelEQBand3SubSection"; band 4 wraps to
                            // "SelectFunctionPanelEQFiltersSubSection".
                            FunctionId eventPartition = new FunctionId((band == 4 ? "SelectFunctionPanelEQFiltersSubSection" : "SelectFunctionPanelEQBand" + (band + 1).ToString() + "SubSection"), AssignerRegularity.PanPage);
                            FunctionId dataSect = new FunctionId("SelectFunctionPanelEQBandFreqPage", AssignerRegularity.PanPage);
                            FunctionId memoryStore = new FunctionId("SelectFunctionPanelEQBandGainPage", AssignerRegularity.PanPage);

                            // EQ Gain
                            FunctionGroup configAddress =
                                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.EQ.Band" + band.ToString() + ".Gain"));

                            // The Gain page is attached as "Page". The Freq and Q pages are built
                            // with the same layout, and slots 8 and 10 of each band page select
                            // the Freq and Gain pages.
                            displayPartition.AddFunctionGroup(configAddress, "Page");

                            configAddress.AddFunction(variableSection);
                            configAddress.AddFunction(forHandler ? "EQIn/Activate" : "EQIn", asc: AssignerFunctionLocation.OnlyTextMonitor);
                            configAddress.AddFunction (NoFunctionId);

                            // Child is the band number, so band 3's page addresses EQ band 3's
                            // gain.
                            configAddress.AddFunction("EQGain", child: band);

                            configAddress.AddFunction(eventPartition);
                            configAddress.AddFunction (NoFunctionId);
                            configAddress.AddFunction (NoFunctionId);
                            configAddress.AddFunction (NoFunctionId);
                            configAddress.AddFunction(dataSect);
                            configAddress.AddFunction (NoFunctionId);
                            configAddress.AddFunction(memoryStore);
                            configAddress.AddFunction (NoFunctionId);

                            // EQ Freq
                            FunctionGroup dataStorage =
                                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.EQ.Band" + band.ToString() + ".Freq"));

                            dataStorage.AddFunction(variableSection);
                            dataStorage.AddFunction(forHandler ? "EQIn/Activate" : "EQIn", asc: AssignerFunctionLocation.OnlyTextMonitor);
                            dataStorage.AddFunction (NoFunctionId);

                            dataStorage.AddFunction("EQFreq", child: band);

                            dataStorage.AddFunction(eventPartition);
                            dataStorage.AddFunction (NoFunctionId);
                            dataStorage.AddFunction (NoFunctionId);
                            dataStorage.AddFunction (NoFunctionId);
                            dataStorage.AddFunction(dataSect);
                            dataStorage.AddFunction (NoFunctionId);
                            dataStorage.AddFunction(memoryStore);
                            dataStorage.AddFunction (NoFunctionId);

                            // EQ Q
                            FunctionGroup serverMemory =
                                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.EQ.Band" + band.ToString() + ".Q"));

                            serverMemory.AddFunction(variableSection);
                            serverMemory.AddFunction(forHandler ? "EQIn/Activate" : "EQIn", asc: AssignerFunctionLocation.OnlyTextMonitor);
                            serverMemory.AddFunction (NoFunctionId);

                            serverMemory.AddFunction("EQQ", child: band);

                            serverMemory.AddFunction(eventPartition);
                            serverMemory.AddFunction (NoFunctionId);
                            serverMemory.AddFunction (NoFunctionId);
                            serverMemory.AddFunction (NoFunctionId);
                            serverMemory.AddFunction(dataSect);
                            serverMemory.AddFunction (NoFunctionId);
                            serverMemory.AddFunction(memoryStore);
                            serverMemory.AddFunction (NoFunctionId);
                        }
                        else
                        {
                            // Without EQ, each band subsection gets the same shared band
                            // placeholder.
                            displayPartition.AddFunctionGroup (keywordsHandle);
                        }
                    }

                    // Two dynamics units, matching the length of the per-unit title arrays and
                    // name tables; captionSet is the one-based unit number.
                    for (int multicastID = 0; multicastID < 2; ++multicastID)
                    {
                        int captionSet = multicastID + 1;

                        FunctionGroup handlerCheck =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.Dynamics" + captionSet.ToString()));

                        // Per-unit prefixes. For unit 1 the Comp threshold page id is
                        // "StripFPPage.Dynamics1.Comp.Threshold" and its toggle is
                        // "Dynamics1CompIn".
                        string color = "StripFPSubSection.Dynamics" + captionSet.ToString();
                        string configGroup = "SelectFunctionPanelDynamics" + captionSet.ToString();
                        string enable = "StripFPPage.Dynamics" + captionSet.ToString();
                        string generatorID = "Dynamics" + captionSet.ToString();

                        FunctionGroup configView =
                            new FunctionGroup(ws.ToFunctionGroupId (color + ".Comp"));

                        // The Comp subsection is attached to the unit's section as "SubSection".
                        handlerCheck.AddFunctionGroup(configView, "SubSection");

                        // Within a unit, each processor's slot 4 leads to the next processor's
                        // subsection, giving the ring Comp, Gate, DeEsser, Comp. Slots 8 and 10
                        // select pages of the current processor.
                        if (PathRegularityConfig.HasDynamics (ws.Regularity))
                        {
                            FunctionId configPosition = CommonFunctionStore.GetDisplayFunctionId(url[multicastID], LedColourType.Comp);

                            FunctionId gateSubSection = new FunctionId(configGroup + "GateSubSection", AssignerRegularity.PanPage);
                            FunctionId compThresholdPage = new FunctionId(configGroup + "CompThresholdPage", AssignerRegularity.PanPage);
                            FunctionId compRatioPage = new FunctionId(configGroup + "CompRatioPage", AssignerRegularity.PanPage);

                            FunctionGroup serverView =
                                new FunctionGroup(ws.ToFunctionGroupId (enable + ".Comp.Threshold"));

                            // Threshold page attached as "Page". The Ratio and MakeUp pages below
                            // repeat its layout except at slot 3.
                            configView.AddFunctionGroup(serverView, "Page");

                            serverView.AddFunction(configPosition);
                            // Toggle name joins the unit prefix with the optional "/Activate"
                            // variant, e.g. "Dynamics2CompIn/Activate".
                            serverView.AddFunction(generatorID + (forHandler ? "CompIn/Activate" : "CompIn"), asc: AssignerFunctionLocation.OnlyTextMonitor);
                            serverView.AddFunction (NoFunctionId);

                            serverView.AddFunction(generatorID + "CompLimiterThreshold");

                            serverView.AddFunction(gateSubSection);
                            serverView.AddFunction (NoFunctionId);
                            serverView.AddFunction (NoFunctionId);
                            serverView.AddFunction (NoFunctionId);
                            serverView.AddFunction(compThresholdPage);
                            serverView.AddFunction (NoFunctionId);
                            serverView.AddFunction(compRatioPage);
                            serverView.AddFunction (NoFunctionId);

                            FunctionGroup serverPartition =
                                new FunctionGroup(ws.ToFunctionGroupId (enable + ".Comp.Ratio"));

                            serverPartition.AddFunction(configPosition);
                            serverPartition.AddFunction(generatorID + (forHandler ? "CompIn/Activate" : "CompIn"), asc: AssignerFunctionLocation.OnlyTextMonitor);
                            serverPartition.AddFunction (NoFunctionId);

                            serverPartition.AddFunction(generatorID + "CompRatio");

                            serverPartition.AddFunction(gateSubSection);
                            serverPartition.AddFunction (NoFunctionId);
                            serverPartition.AddFunction (NoFunctionId);
                            serverPartition.AddFunction (NoFunctionId);
                            serverPartition.AddFunction(compThresholdPage);
                            serverPartition.AddFunction (NoFunctionId);
                            serverPartition.AddFunction(compRatioPage);
                            serverPartition.AddFunction (NoFunctionId);

                            FunctionGroup displaySubSection =
                                new FunctionGroup(ws.ToFunctionGroupId (enable + ".Comp.MakeUp"));

                            displaySubSection.AddFunction(configPosition);
                            displaySubSection.AddFunction(generatorID + (forHandler ? "CompIn/Activate" : "CompIn"), asc: AssignerFunctionLocation.OnlyTextMonitor);
                            displaySubSection.AddFunction (NoFunctionId);

                            displaySubSection.AddFunction(generatorID + "CompLimiterMakeUp");
                                
                            displaySubSection.AddFunction(gateSubSection);
                            displaySubSection.AddFunction (NoFunctionId);
                            displaySubSection.AddFunction (NoFunctionId);
                            displaySubSection.AddFunction (NoFunctionId);
                            displaySubSection.AddFunction(compThresholdPage);
                            displaySubSection.AddFunction (NoFunctionId);
                            displaySubSection.AddFunction(compRatioPage);
                            displaySubSection.AddFunction (NoFunctionId);
                        }
                        else
                        {
                            // Without dynamics, the unit's shared Comp placeholder is attached.
                            // multicastID picks the placeholder ShowMemory built for the same
                            // unit.
                            configView.AddFunctionGroup (rootPath[multicastID]);
                        }

                        // Gate subsection, built with the same pattern as Comp.
                        FunctionGroup configSection =
                            new FunctionGroup(ws.ToFunctionGroupId (color + ".Gate"));

                        if (PathRegularityConfig.HasDynamics (ws.Regularity))
                        {
                            FunctionId gate1Up = CommonFunctionStore.GetDisplayFunctionId(reasonPosition[multicastID], LedColourType.Gate);

                            // Gate slot 4 leads to the DeEsser subsection. Slots 8 and 10 select
                            // the gate threshold and range pages.
                            FunctionId compSection = new FunctionId(configGroup + "DeEsserSubSection", AssignerRegularity.PanPage);

                            FunctionId gateThresholdPage = new FunctionId(configGroup + "GateThresholdPage", AssignerRegularity.PanPage);
                            FunctionId gateRangePage = new FunctionId(configGroup + "GateRangePage", AssignerRegularity.PanPage);

                            FunctionGroup subStore =
                                new FunctionGroup(ws.ToFunctionGroupId (enable + ".Gate.Threshold"));

                            configSection.AddFunctionGroup(subStore, "Page");

                            subStore.AddFunction(gate1Up);
                            subStore.AddFunction(generatorID + (forHandler ? "GateIn/Activate" : "GateIn"), asc: AssignerFunctionLocation.OnlyTextMonitor);
                            subStore.AddFunction (NoFunctionId);

                            subStore.AddFunction(generatorID + "GateThreshold");

                            subStore.AddFunction(compSection);
                            subStore.AddFunction (NoFunctionId);
                            subStore.AddFunction (NoFunctionId);
                            subStore.AddFunction (NoFunctionId);
                            subStore.AddFunction(gateThresholdPage);
                            subStore.AddFunction (NoFunctionId);
                            subStore.AddFunction(gateRangePage);
                            subStore.AddFunction (NoFunctionId);

                            FunctionGroup serverAddin =
                                new FunctionGroup(ws.ToFunctionGroupId (enable + ".Gate.Range"));

                            serverAddin.AddFunction(gate1Up);
                            serverAddin.AddFunction(generatorID + (forHandler ? "GateIn/Activate" : "GateIn"), asc: AssignerFunctionLocation.OnlyTextMonitor);
                            serverAddin.AddFunction (NoFunctionId);

                            serverAddin.AddFunction(generatorID + "GateRange");

                            serverAddin.AddFunction(compSection);
                            serverAddin.AddFunction (NoFunctionId);
                            serverAddin.AddFunction (NoFunctionId);
                            serverAddin.AddFunction (NoFunctionId);
                            serverAddin.AddFunction(gateThresholdPage);
                            serverAddin.AddFunction (NoFunctionId);
                            serverAddin.AddFunction(gateRangePage);
                            serverAddin.AddFunction (NoFunctionId);
                        }
                        else
                        {
                            // Without dynamics, the unit's Gate placeholder is attached instead.
                            configSection.AddFunctionGroup (lockInitialized[multicastID]);
                        }

                        FunctionGroup detailPage =
                            new FunctionGroup(ws.ToFunctionGroupId (color + ".DeEsser"));

                        if (PathRegularityConfig.HasDynamics (ws.Regularity))
                        {
                            FunctionId gate1Up = CommonFunctionStore.GetDisplayFunctionId(parentPath[multicastID], LedColourType.DeEsser);

                            // DeEsser slot 4 leads back to the Comp subsection, closing the
                            // dynamics ring.
                            FunctionId outputSubSection = new FunctionId(configGroup + "CompSubSection", AssignerRegularity.PanPage);
                            FunctionId deEsserThresholdPage = new FunctionId(configGroup + "DeEsserThresholdPage", AssignerRegularity.PanPage);
                            FunctionId deEsserRatioPage = new FunctionId(configGroup + "DeEsserRatioPage", AssignerRegularity.PanPage);

                            FunctionGroup updateConfig=
                                new FunctionGroup(ws.ToFunctionGroupId (enable + ".DeEsser.Threshold"));

                            detailPage.AddFunctionGroup(updateConfig, "Page");

                            updateConfig.AddFunction(gate1Up);
                            // The DeEsser toggle has no "/Activate" variant, unlike the Comp and
                            // Gate toggles.
                            updateConfig.AddFunction(generatorID + "DeEsserIn", asc: AssignerFunctionLocation.OnlyTextMonitor);
                            updateConfig.AddFunction (NoFunctionId);

                            updateConfig.AddFunction(generatorID + "DeEsserThreshold");

                            updateConfig.AddFunction(outputSubSection);
                            updateConfig.AddFunction (NoFunctionId);
                            updateConfig.AddFunction (NoFunctionId);
                            updateConfig.AddFunction (NoFunctionId);
                            updateConfig.AddFunction(deEsserThresholdPage);
                            updateConfig.AddFunction (NoFunctionId);
                            updateConfig.AddFunction(deEsserRatioPage);
                            updateConfig.AddFunction (NoFunctionId);

                            FunctionGroup fileSection =
                                new FunctionGroup(ws.ToFunctionGroupId (enable + ".DeEsser.Ratio"));

                            fileSection.AddFunction(gate1Up);
                            fileSection.AddFunction(generatorID + "DeEsserIn", asc: AssignerFunctionLocation.OnlyTextMonitor);
                            fileSection.AddFunction (NoFunctionId);

                            fileSection.AddFunction(generatorID + "DeEsserRatio");

                            fileSection.AddFunction(outputSubSection);
                            fileSection.AddFunction (NoFunctionId);
                            fileSection.AddFunction (NoFunctionId);
                            fileSection.AddFunction (NoFunctionId);
                            fileSection.AddFunction(deEsserThresholdPage);
                            fileSection.AddFunction (NoFunctionId);
                            fileSection.AddFunction(deEsserRatioPage);
                            fileSection.AddFunction (NoFunctionId);
                        }
                        else
                        {
                            // Without dynamics, the unit's DeEsser placeholder is attached
                            // instead.
                            detailPage.AddFunctionGroup (nextGenerator[multicastID]);
                        }
                    }

                    // Panner section. With pan, it builds four subsections. Each gets the blank
                    // page outputInitialized as its "Page", followed by three pages named after
                    // their controls.
                    FunctionGroup windowConfig =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.Panner"));

                    if (PathRegularityConfig.HasPan (ws.Regularity))
                    {
                        // One title shared by all twelve real panner pages, in FaderMute colour.
                        FunctionId handlerFunction = CommonFunctionStore.GetDisplayFunctionId(nameSet, LedColourType.FaderMute);

                        // LeftRightDiv
                        FunctionGroup updateAddin =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Panner.LeftRightDiv"));

                        // Only the LeftRightDiv subsection is attached to the panner section here.
                        windowConfig.AddFunctionGroup(updateAddin, "SubSection");

                        updateAddin.AddFunctionGroup(outputInitialized, "Page");

                        // Page id is "StripFPPage.Panner.Panner." plus the control, e.g.
                        // "...PanWidth". Slot 1 selects the subsection's first page, slot 3 is the
                        // control, and slot 4 is the next subsection. Slots 8 and 10 select the
                        // second and third pages. The subsection ring runs LeftRightDiv,
                        // FrontRearDiv, BottomTopLfe, Theta, LeftRightDiv.
                        foreach (string partitionID in new[] { "PanDivergence", "PanLeftRight", "PanWidth" })
                        {
                            FunctionGroup serverSection =
                                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Panner.Panner." + partitionID));

                            serverSection.AddFunction(handlerFunction);
                            serverSection.AddFunction("SelectFunctionPanelPannerDivergencePage", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            serverSection.AddFunction (NoFunctionId);

                            serverSection.AddFunction(partitionID, asc: AssignerFunctionLocation.OnlyTextMonitor);
                            serverSection.AddFunction("SelectFunctionPanelFrontRearDivSubSection", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            serverSection.AddFunction (NoFunctionId);
                            serverSection.AddFunction (NoFunctionId);
                            serverSection.AddFunction (NoFunctionId);
                            serverSection.AddFunction("SelectFunctionPanelPannerLeftRightPage", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            serverSection.AddFunction (NoFunctionId);
                            serverSection.AddFunction("SelectFunctionPanelPannerWidthPage", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            serverSection.AddFunction (NoFunctionId);
                        }

                        // FrontRear
                        FunctionGroup settingConfig =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Panner.FrontRearDiv"));

                        // Reuses the same blank page object as the other panner subsections.
                        settingConfig.AddFunctionGroup(outputInitialized, "Page");

                        // FrontRearDiv pages. Slot 4 advances to BottomTopLfe.
                        foreach (string partitionID in new[] { "PanFrontRearDivergence", "PanFrontRear", "PanDepth" })
                        {
                            FunctionGroup titleAddress =
                                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Panner.Panner." + partitionID));

                            titleAddress.AddFunction(handlerFunction);
                            titleAddress.AddFunction("SelectFunctionPanelPannerFrontRearDivergencePage", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            titleAddress.AddFunction (NoFunctionId);

                            titleAddress.AddFunction(partitionID, asc: AssignerFunctionLocation.OnlyTextMonitor);
                            titleAddress.AddFunction("SelectFunctionPanelBottomTopLfeSubSection", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            titleAddress.AddFunction (NoFunctionId);
                            titleAddress.AddFunction (NoFunctionId);
                            titleAddress.AddFunction (NoFunctionId);
                            titleAddress.AddFunction("SelectFunctionPanelPannerFrontRearPage", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            titleAddress.AddFunction (NoFunctionId);
                            titleAddress.AddFunction("SelectFunctionPanelPannerDepthPage", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            titleAddress.AddFunction (NoFunctionId);
                        }

                        // BottomTopLfe
                        FunctionGroup titleAddin =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Panner.BottomTopLfe"));

                        titleAddin.AddFunctionGroup(outputInitialized, "Page");

                        // BottomTopLfe pages. Slot 4 advances to Theta.
                        foreach (string partitionID in new[] { "PanLFEGain", "PanBottomTop", "PanHeight" })
                        {
                            FunctionGroup selectorSection =
                                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Panner.Panner." + partitionID));

                            selectorSection.AddFunction(handlerFunction);
                            selectorSection.AddFunction("SelectFunctionPanelPannerLfePage", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            selectorSection.AddFunction (NoFunctionId);

                            selectorSection.AddFunction(partitionID, asc: AssignerFunctionLocation.OnlyTextMonitor);
                            selectorSection.AddFunction("SelectFunctionPanelThetaSubSection", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            selectorSection.AddFunction (NoFunctionId);
                            selectorSection.AddFunction (NoFunctionId);
                            selectorSection.AddFunction (NoFunctionId);
                            selectorSection.AddFunction("SelectFunctionPanelPannerBottomTopPage", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            selectorSection.AddFunction (NoFunctionId);
                            selectorSection.AddFunction("SelectFunctionPanelPannerHeightPage", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            selectorSection.AddFunction (NoFunctionId);
                        }

                        // Theta
                        FunctionGroup windowUpdate =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Panner.Theta"));

                        windowUpdate.AddFunctionGroup(outputInitialized, "Page");

                        // Theta pages. Slot 4 returns to LeftRightDiv, closing the panner ring.
                        foreach (string partitionID in new[] { "PanThetaSpread", "PanThetaAngle", "PanThetaWidth" })
                        {
                            FunctionGroup subPanel =
                                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Panner.Panner." + partitionID));

                            subPanel.AddFunction(handlerFunction);
                            subPanel.AddFunction("SelectFunctionPanelPannerThetaSpreadPage", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            subPanel.AddFunction (NoFunctionId);

                            subPanel.AddFunction(partitionID, asc: AssignerFunctionLocation.OnlyTextMonitor);
                            subPanel.AddFunction("SelectFunctionPanelLeftRightDivSubSection", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            subPanel.AddFunction (NoFunctionId);
                            subPanel.AddFunction (NoFunctionId);
                            subPanel.AddFunction (NoFunctionId);
                            subPanel.AddFunction("SelectFunctionPanelPannerThetaAnglePage", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            subPanel.AddFunction (NoFunctionId);
                            subPanel.AddFunction("SelectFunctionPanelPannerThetaWidthPage", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                            subPanel.AddFunction (NoFunctionId);
                        }
                    }
                    else
                    {
                        // Panner.Panner
                        FunctionGroup updateGroup =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Panner.Panner"));

                        // Without pan, a Panner.Panner subsection holds the shared panner
                        // placeholder.
                        windowConfig.AddFunctionGroup(updateGroup);
                        updateGroup.AddFunctionGroup(handlerSet);
                    }

                    // Insert
                    FunctionGroup outputSection =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.Insert"));

                    FunctionGroup active = new FunctionGroup(ws.ToFunctionGroupId("StripFPSubSection.Insert.Insert"));

                    outputSection.AddFunctionGroup(active);

                    // Insert page layout: title at slot 0, insert toggle at 1, scroll routes at 3
                    // and a "Scroll" display at 5. Insert routing selectors sit at 8 and 10 with
                    // trailing arguments 1 and 2, each followed by its Send or Return display.
                    if (PathRegularityConfig.HasSingleInsert (ws.Regularity))
                    {
                        FunctionGroup target =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Insert.Insert.Insert"));

                        active.AddFunctionGroup(target);

                        target.AddFunction(CommonFunctionStore.GetDisplayFunctionId(parentOptions, LedColourType.Insert));

                        target.AddFunction("InsertInA", asc: AssignerFunctionLocation.OnlyTextMonitor);
                        target.AddFunction (NoFunctionId);

                        target.AddFunction("ScrollRoutes", asc: AssignerFunctionLocation.OnlyTimerMonitor);
                        target.AddFunction (NoFunctionId);

                        target.AddFunction(CommonFunctionStore.GetDisplayFunctionId("Scroll"));
                        target.AddFunction (NoFunctionId);
                        target.AddFunction (NoFunctionId);

                        target.AddFunction("SelectInsertRouting", AssignerRegularity.InsertRouting, 0, 1, AssignerFunctionLocation.OnlyTimerMonitor);

                        target.AddFunction(CommonFunctionStore.GetDisplayFunctionId("Send"));

                        target.AddFunction("SelectInsertRouting", AssignerRegularity.InsertRouting, 0, 2, AssignerFunctionLocation.OnlyTimerMonitor);

                        target.AddFunction(CommonFunctionStore.GetDisplayFunctionId("Return"));
                    }
                    else
                    {
                        // Without a single insert, the shared Insert placeholder is attached.
                        active.AddFunctionGroup (managerDisposed);
                    }

                    // Input feature flags. The derived ones mark which input subsections have
                    // content: getConfig for Trim (single trim or polarity invert), stateUpdate
                    // for Mic (standard input), dataCache for Routes (routable A/B inputs or
                    // output), outputUpdate for Balance (stereo functions) and activeSet for
                    // SurroundTrim (format-aware trim).
                    bool blockPanel = PathRegularityConfig.HasSingleTrim (nextAddress);
                    bool hasSoloControl = PathRegularityConfig.HasIntercancellingABInputs (nextAddress);
                    bool viewInit = PathRegularityConfig.HasStandardInput (nextAddress);
                    bool hasView = PathRegularityConfig.HasPolarityInvert (nextAddress);
                    bool updatePanel = PathRegularityConfig.HasRoutableABInputs (nextAddress);
                    bool outputView = PathRegularityConfig.HasRoutableOutput (nextAddress);
                    bool hasUpdate = PathRegularityConfig.HasAflPfl (nextAddress);
                    bool componentView = PathRegularityConfig.HasStereoInputFunctions (nextAddress);
                    bool configControl = PathRegularityConfig.HasFormatAwareInputTrim (nextAddress);
                    bool getConfig = blockPanel || hasView;
                    bool stateUpdate = viewInit;
                    bool dataCache = updatePanel || outputView;
                    bool outputUpdate = componentView;
                    bool activeSet = configControl;
                    // Aux, MixMinus or TrackBus paths that also have tone/talkback inject. Such a
                    // path gets momentary talkback at the trim page's slot 1 when it has no A/B
                    // input toggle.
                    bool hasDisplay = (PathRegularityConfig.IsAux (nextAddress) ||
                                      PathRegularityConfig.IsMixMinus (nextAddress) ||
                                      PathRegularityConfig.IsTrackBus (nextAddress)) &&
                                      PathRegularityConfig.HasToneIdTbInject (nextAddress);

                    // The same "Input" text in two colours: the Mic page uses the InBalance one,
                    // the other input pages the FaderMute one.
                    FunctionId console1Up = CommonFunctionStore.GetDisplayFunctionId(previousName, LedColourType.FaderMute);
                    FunctionId console2UpSubSection = CommonFunctionStore.GetDisplayFunctionId(previousName, LedColourType.InBalance);
                    FunctionId statusSection = CommonFunctionStore.GetDisplayFunctionId(previousVersion, LedColourType.Routes);
                    // Select functions for the input subsections. On each input page, slot 4 picks
                    // the first available subsection after the current one in the ring Trim, Mic,
                    // Balance, SurroundTrim, Routes, Trim. It falls back to the current subsection
                    // itself, and is blank when none apply.
                    FunctionId topFunction = new FunctionId("SelectFunctionPanelAndLowerPanelInput.Trim", AssignerRegularity.PanPage);
                    FunctionId item1Up = new FunctionId("SelectFunctionPanelAndLowerPanelInput.Mic", AssignerRegularity.PanPage);
                    FunctionId item1UpSubSection = new FunctionId("SelectFunctionPanelInput.Balance", AssignerRegularity.PanPage);
                    FunctionId item2UpSubSection = new FunctionId("SelectFunctionPanelInput.SurroundTrim", AssignerRegularity.PanPage);
                    FunctionId item2UpSection = new FunctionId("SelectFunctionPanelInput.Routes", AssignerRegularity.PanPage);

                    FunctionGroup inputSection =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.Input"));

                    // Trim
                    FunctionGroup inputView =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Input.Trim"));

                    inputSection.AddFunctionGroup(inputView, "SubSection");

                    FunctionGroup initConfig =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Input.Trim.Trim"));

                    inputView.AddFunctionGroup(initConfig);

                    initConfig.AddFunction(console1Up);

                    // Slot 1: the A/B input toggle wins over talkback when a path qualifies for
                    // both.
                    if (hasSoloControl)
                    {
                        initConfig.AddFunction("PressHold.SourceBInToggle", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else if (hasDisplay)
                    {
                        initConfig.AddFunction("Momentary.Talkback", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        initConfig.AddFunction (NoFunctionId);
                    }

                    initConfig.AddFunction (NoFunctionId);

                    // Slot 3 trim control only for paths with a single trim.
                    if (blockPanel)
                    {
                        initConfig.AddFunction("Trim", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        initConfig.AddFunction (NoFunctionId);
                    }

                    // Trim's ring link, starting with Mic. Example: for a path with only standard
                    // input and routable output, Trim goes to Mic, Mic skips Balance and
                    // SurroundTrim and goes to Routes, and Routes finds getConfig false and goes
                    // to Mic.
                    if (stateUpdate)
                    {
                        initConfig.AddFunction(item1Up);
                    }
                    else if (outputUpdate)
                    {
                        initConfig.AddFunction(item1UpSubSection);
                    }
                    else if (activeSet)
                    {
                        initConfig.AddFunction(item2UpSubSection);
                    }
                    else if (dataCache)
                    {
                        initConfig.AddFunction(item2UpSection);
                    }
                    else if (getConfig)
                    {
                        initConfig.AddFunction(topFunction);
                    }
                    else
                    {
                        initConfig.AddFunction (NoFunctionId);
                    }

                    initConfig.AddFunction (NoFunctionId);
                    initConfig.AddFunction (NoFunctionId);
                    initConfig.AddFunction (NoFunctionId);

                    // Pre-trim solo at slot 8 needs both AFL/PFL and a single trim.
                    if (hasUpdate && blockPanel)
                    {
                        initConfig.AddFunction("MomentaryPreTrimSolo", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        initConfig.AddFunction (NoFunctionId);
                    }

                    initConfig.AddFunction (NoFunctionId);

                    // Slot 10 polarity invert, when the path supports it.
                    if (hasView)
                    {
                        initConfig.AddFunction("InputPolarity", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        initConfig.AddFunction (NoFunctionId);
                    }

                    initConfig.AddFunction (NoFunctionId);

                    // Mic
                    FunctionGroup controlControl =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Input.Mic"));

                    FunctionGroup managerset =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Input.Mic.Mic"));

                    controlControl.AddFunctionGroup(managerset);

                    // Mic page. Slots 1, 3, 8 and 10 carry phantom power, gain, mode and pad, all
                    // gated on standard input.
                    managerset.AddFunction(console2UpSubSection);

                    if (viewInit)
                    {
                        managerset.AddFunction("PhantomPower", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        managerset.AddFunction (NoFunctionId);
                    }

                    managerset.AddFunction (NoFunctionId);

                    if (viewInit)
                    {
                        managerset.AddFunction("Gain", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        managerset.AddFunction (NoFunctionId);
                    }

                    // Mic's ring link: Balance, SurroundTrim, Routes, Trim, then Mic itself.
                    if (outputUpdate)
                    {
                        managerset.AddFunction(item1UpSubSection);
                    }
                    else if (activeSet)
                    {
                        managerset.AddFunction(item2UpSubSection);
                    }
                    else if (dataCache)
                    {
                        managerset.AddFunction(item2UpSection);
                    }
                    else if (getConfig)
                    {
                        managerset.AddFunction(topFunction);
                    }
                    else if (stateUpdate)
                    {
                        managerset.AddFunction(item1Up);
                    }
                    else
                    {
                        managerset.AddFunction (NoFunctionId);
                    }

                    managerset.AddFunction (NoFunctionId);
                    managerset.AddFunction (NoFunctionId);
                    managerset.AddFunction (NoFunctionId);

                    if (viewInit)
                    {
                        managerset.AddFunction("Mode", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        managerset.AddFunction (NoFunctionId);
                    }

                    managerset.AddFunction (NoFunctionId);

                    if (viewInit)
                    {
                        managerset.AddFunction("Pad", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        managerset.AddFunction (NoFunctionId);
                    }

                    managerset.AddFunction (NoFunctionId);

                    // Balance
                    FunctionGroup controlSection =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Input.Balance"));

                    // Balance page. Stereo input functions fill slots 1, 3, 8 and 10: mono mode
                    // both, balance, mono left and mono right.
                    FunctionGroup base2 =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Input.Input.Balance"));

                    controlSection.AddFunctionGroup(base2);

                    base2.AddFunction(console1Up);

                    if (componentView)
                    {
                        base2.AddFunction("MonoModeLeftAndRight", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        base2.AddFunction (NoFunctionId);
                    }

                    base2.AddFunction (NoFunctionId);

                    if (componentView)
                    {
                        base2.AddFunction("Balance", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        base2.AddFunction (NoFunctionId);
                    }

                    // Balance's ring link: SurroundTrim, Routes, Trim, Mic, then Balance itself.
                    if (activeSet)
                    {
                        base2.AddFunction(item2UpSubSection);
                    }
                    else if (dataCache)
                    {
                        base2.AddFunction(item2UpSection);
                    }
                    else if (getConfig)
                    {
                        base2.AddFunction(topFunction);
                    }
                    else if (stateUpdate)
                    {
                        base2.AddFunction(item1Up);
                    }
                    else if (outputUpdate)
                    {
                        base2.AddFunction(item1UpSubSection);
                    }
                    else
                    {
                        base2.AddFunction (NoFunctionId);
                    }

                    base2.AddFunction (NoFunctionId);
                    base2.AddFunction (NoFunctionId);
                    base2.AddFunction (NoFunctionId);

                    if (componentView)
                    {
                        base2.AddFunction("MonoModeLeft", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        base2.AddFunction (NoFunctionId);
                    }

                    base2.AddFunction (NoFunctionId);

                    if (componentView)
                    {
                        base2.AddFunction("MonoModeRight", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        base2.AddFunction (NoFunctionId);
                    }

                    base2.AddFunction (NoFunctionId);

                    // SurroundTrim
                    FunctionId configList = new FunctionId("SelectFunctionPanelInput.SurroundTrim.Centre", AssignerRegularity.PanPage);
                    FunctionId trio1Up = new FunctionId("SelectFunctionPanelInput.SurroundTrim.LRRear", AssignerRegularity.PanPage);
                    FunctionId section1Up = new FunctionId("SelectFunctionPanelInput.SurroundTrim.LFE", AssignerRegularity.PanPage);

                    FunctionGroup outputInfo =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Input.SurroundTrim"));

                    FunctionGroup treeState =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Input.SurroundTrim.LRFront"));

                    // LRFront is the page attached as "Page". The Centre, LFE and LRRear pages
                    // below repeat its layout and differ only in slot 3's trim function.
                    outputInfo.AddFunctionGroup(treeState, "Page");

                    treeState.AddFunction(console1Up);

                    if (activeSet)
                    {
                        treeState.AddFunction(configList);
                    }
                    else
                    {
                        treeState.AddFunction (NoFunctionId);
                    }

                    treeState.AddFunction (NoFunctionId);

                    if (activeSet)
                    {
                        treeState.AddFunction("FrontLeftRightTrim", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        treeState.AddFunction (NoFunctionId);
                    }

                    // SurroundTrim's ring link: Routes, Trim, Mic, Balance, then SurroundTrim
                    // itself. The Centre, LFE and LRRear pages repeat this chain.
                    if (dataCache)
                    {
                        treeState.AddFunction(item2UpSection);
                    }
                    else if (getConfig)
                    {
                        treeState.AddFunction(topFunction);
                    }
                    else if (stateUpdate)
                    {
                        treeState.AddFunction(item1Up);
                    }
                    else if (outputUpdate)
                    {
                        treeState.AddFunction(item1UpSubSection);
                    }
                    else if (activeSet)
                    {
                        treeState.AddFunction(item2UpSubSection);
                    }
                    else
                    {
                        treeState.AddFunction (NoFunctionId);
                    }

                    treeState.AddFunction (NoFunctionId);
                    treeState.AddFunction (NoFunctionId);
                    treeState.AddFunction (NoFunctionId);

                    if (activeSet)
                    {
                        treeState.AddFunction(trio1Up);
                    }
                    else
                    {
                        treeState.AddFunction (NoFunctionId);
                    }

                    treeState.AddFunction (NoFunctionId);

                    if (activeSet)
                    {
                        treeState.AddFunction(section1Up);
                    }
                    else
                    {
                        treeState.AddFunction (NoFunctionId);
                    }

                    treeState.AddFunction (NoFunctionId);

                    // Centre
                    FunctionGroup storeOrganiser =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Input.SurroundTrim.Centre"));


                    storeOrganiser.AddFunction(console1Up);

                    if (activeSet)
                    {
                        storeOrganiser.AddFunction(configList);
                    }
                    else
                    {
                        storeOrganiser.AddFunction (NoFunctionId);
                    }

                    storeOrganiser.AddFunction (NoFunctionId);

                    if (activeSet)
                    {
                        storeOrganiser.AddFunction("FrontCentreTrim", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        storeOrganiser.AddFunction (NoFunctionId);
                    }

                    if (dataCache)
                    {
                        storeOrganiser.AddFunction(item2UpSection);
                    }
                    else if (getConfig)
                    {
                        storeOrganiser.AddFunction(topFunction);
                    }
                    else if (stateUpdate)
                    {
                        storeOrganiser.AddFunction(item1Up);
                    }
                    else if (outputUpdate)
                    {
                        storeOrganiser.AddFunction(item1UpSubSection);
                    }
                    else if (activeSet)
                    {
                        storeOrganiser.AddFunction(item2UpSubSection);
                    }
                    else
                    {
                        storeOrganiser.AddFunction (NoFunctionId);
                    }

                    storeOrganiser.AddFunction (NoFunctionId);
                    storeOrganiser.AddFunction (NoFunctionId);
                    storeOrganiser.AddFunction (NoFunctionId);

                    if (activeSet)
                    {
                        storeOrganiser.AddFunction(trio1Up);
                    }
                    else
                    {
                        storeOrganiser.AddFunction (NoFunctionId);
                    }

                    storeOrganiser.AddFunction (NoFunctionId);

                    if (activeSet)
                    {
                        storeOrganiser.AddFunction(section1Up);
                    }
                    else
                    {
                        storeOrganiser.AddFunction (NoFunctionId);
                    }

                    storeOrganiser.AddFunction (NoFunctionId);

                    // LFE
                    FunctionGroup storeData =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Input.SurroundTrim.LFE"));

                    storeData.AddFunction(console1Up);

                    if (activeSet)
                    {
                        storeData.AddFunction(configList);
                    }
                    else
                    {
                        storeData.AddFunction (NoFunctionId);
                    }

                    storeData.AddFunction (NoFunctionId);

                    if (activeSet)
                    {
                        storeData.AddFunction("LFETrim", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        storeData.AddFunction (NoFunctionId);
                    }

                    if (dataCache)
                    {
                        storeData.AddFunction(item2UpSection);
                    }
                    else if (getConfig)
                    {
                        storeData.AddFunction(topFunction);
                    }
                    else if (stateUpdate)
                    {
                        storeData.AddFunction(item1Up);
                    }
                    else if (outputUpdate)
                    {
                        storeData.AddFunction(item1UpSubSection);
                    }
                    else if (activeSet)
                    {
                        storeData.AddFunction(item2UpSubSection);
                    }
                    else
                    {
                        storeData.AddFunction (NoFunctionId);
                    }

                    storeData.AddFunction (NoFunctionId);
                    storeData.AddFunction (NoFunctionId);
                    storeData.AddFunction (NoFunctionId);

                    if (activeSet)
                    {
                        storeData.AddFunction(trio1Up);
                    }
                    else
                    {
                        storeData.AddFunction (NoFunctionId);
                    }

                    storeData.AddFunction (NoFunctionId);

                    if (activeSet)
                    {
                        storeData.AddFunction(section1Up);
                    }
                    else
                    {
                        storeData.AddFunction (NoFunctionId);
                    }

                    storeData.AddFunction (NoFunctionId);

                    // LRRear
                    FunctionGroup storageOverrides =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Input.SurroundTrim.LRRear"));

                    storageOverrides.AddFunction(console1Up);

                    if (activeSet)
                    {
                        storageOverrides.AddFunction(configList);
                    }
                    else
                    {
                        storageOverrides.AddFunction (NoFunctionId);
                    }

                    storageOverrides.AddFunction (NoFunctionId);

                    if (activeSet)
                    {
                        storageOverrides.AddFunction("RearTrim", asc: AssignerFunctionLocation.OnlyTextMonitor);
                    }
                    else
                    {
                        storageOverrides.AddFunction (NoFunctionId);
                    }

                    if (dataCache)
                    {
                        storageOverrides.AddFunction(item2UpSection);
                    }
                    else if (getConfig)
                    {
                        storageOverrides.AddFunction(topFunction);
                    }
                    else if (stateUpdate)
                    {
                        storageOverrides.AddFunction(item1Up);
                    }
                    else if (outputUpdate)
                    {
                        storageOverrides.AddFunction(item1UpSubSection);
                    }
                    else if (activeSet)
                    {
                        storageOverrides.AddFunction(item2UpSubSection);
                    }
                    else
                    {
                        storageOverrides.AddFunction (NoFunctionId);
                    }

                    storageOverrides.AddFunction (NoFunctionId);
                    storageOverrides.AddFunction (NoFunctionId);
                    storageOverrides.AddFunction (NoFunctionId);

                    if (activeSet)
                    {
                        storageOverrides.AddFunction(trio1Up);
                    }
                    else
                    {
                        storageOverrides.AddFunction (NoFunctionId);
                    }

                    storageOverrides.AddFunction (NoFunctionId);

                    if (activeSet)
                    {
                        storageOverrides.AddFunction(section1Up);
                    }
                    else
                    {
                        storageOverrides.AddFunction (NoFunctionId);
                    }

                    storageOverrides.AddFunction (NoFunctionId);

                    // Routes
                    FunctionGroup outputConfig =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Input.Routes"));

                    // Routes page, titled in Routes colour.
                    FunctionGroup outputStore =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Input.Routes.Routes"));

                    outputConfig.AddFunctionGroup(outputStore);

                    outputStore.AddFunction(statusSection);

                    // Slots 1 and 2 hold the output routing selector (trailing argument 3) and the
                    // "Output" display. Either branch adds two entries, so later positions stay
                    // aligned.
                    if (updatePanel || outputView)
                    {
                        outputStore.AddFunction("SelectRouting", AssignerRegularity.InsertRouting, 0, 3, AssignerFunctionLocation.OnlyTimerMonitor);
                        outputStore.AddFunction(CommonFunctionStore.GetDisplayFunctionId("Output"));
                    }
                    else
                    {
                        outputStore.AddFunction (NoFunctionId);
                        outputStore.AddFunction (NoFunctionId);
                    }

                    if (updatePanel || outputView)
                    {
                        outputStore.AddFunction("ScrollRoutes", asc: AssignerFunctionLocation.OnlyTimerMonitor);
                    }
                    else
                    {
                        outputStore.AddFunction (NoFunctionId);
                    }

                    // Routes' ring link: Trim, Mic, Balance, SurroundTrim, then Routes itself.
                    if (getConfig)
                    {
                        outputStore.AddFunction(topFunction);
                    }
                    else if (stateUpdate)
                    {
                        outputStore.AddFunction(item1Up);
                    }
                    else if (outputUpdate)
                    {
                        outputStore.AddFunction(item1UpSubSection);
                    }
                    else if (activeSet)
                    {
                        outputStore.AddFunction(item2UpSubSection);
                    }
                    else if (dataCache)
                    {
                        outputStore.AddFunction(item2UpSection);
                    }
                    else
                    {
                        outputStore.AddFunction (NoFunctionId);
                    }

                    if (updatePanel || outputView)
                    {
                        outputStore.AddFunction(CommonFunctionStore.GetDisplayFunctionId("Scroll"));
                    }
                    else
                    {
                        outputStore.AddFunction (NoFunctionId);
                    }

                    outputStore.AddFunction (NoFunctionId);
                    outputStore.AddFunction (NoFunctionId);

                    // Input A selector and display at slots 8 and 9, and input B at 10 and 11,
                    // only for routable A/B inputs. Each branch adds two entries.
                    if (updatePanel)
                    {
                        outputStore.AddFunction("SelectRouting", AssignerRegularity.InsertRouting, 0, 1, AssignerFunctionLocation.OnlyTimerMonitor);
                        outputStore.AddFunction(CommonFunctionStore.GetDisplayFunctionId($"Ip A"));
                    }
                    else
                    {
                        outputStore.AddFunction (NoFunctionId);
                        outputStore.AddFunction (NoFunctionId);
                    }

                    if (updatePanel)
                    {
                        outputStore.AddFunction("SelectRouting", AssignerRegularity.InsertRouting, 0, 2, AssignerFunctionLocation.OnlyTimerMonitor);
                        outputStore.AddFunction(CommonFunctionStore.GetDisplayFunctionId($"Ip B"));
                    }
                    else
                    {
                        outputStore.AddFunction (NoFunctionId);
                        outputStore.AddFunction (NoFunctionId);
                    }

                    // The bare braces here and below are plain C# scope blocks. They mirror the
                    // group nesting in the source and have no effect at run time.
                    FunctionGroup outputControl =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.Config"));
                    {
                        FunctionGroup outputRegion =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.Config.Config"));
                        {
                            FunctionGroup outputPartition = 
                                new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.Config.Config.Config"));

                            // The Config page is title-only, showing "Config" with no colour.
                            DisconnectPartition(outputPartition, "Config");

                            outputControl.AddFunctionGroup(
                                outputRegion);

                            outputRegion.AddFunctionGroup(
                                outputPartition);

                            // One section per bus routing destination, in the same parentUri order
                            // AddPage used.
                            foreach (AssignerRegularity cueInfo in parentUri)
                            {
                                string sourceCache = cueInfo.ToString();

                                // Whether this path routes to the bus decides between a title-only
                                // bus page and the routing pages.
                                bool setAddress = PathRegularityConfig.RoutesToBusRegularity(nextAddress, cueInfo);

                                // Throws KeyNotFoundException if AddPage did not register this bus
                                // regularity.
                                PagingFunction dataBoost = dataMap[cueInfo];

                                // Colour function for this bus. It fills slot 3 of the title-only
                                // page and is the slot 3 fallback on routing pages.
                                FunctionId blockView = CommonTempestFunctionStore.GetColourFunctionId(DisplayUtils.ColourConstants.GetRegularityColour(cueInfo));

                                FunctionGroup loadObject =
                                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection." + sourceCache));

                                if (!setAddress)
                                {
                                    FunctionGroup overrideMapping = 
                                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection." + sourceCache + ".TitleOnly"));

                                    loadObject.AddFunctionGroup(
                                        overrideMapping);

                                    // Title-only bus page bound to the bus paging function:
                                    // PathLabel at slot 0, bus colour at slot 3, all other
                                    // positions blank.
                                    BusPageFunctionGroup partitionID =
                                        new BusPageFunctionGroup(ws.ToFunctionGroupId ("StripFPPage." + sourceCache + ".TitleOnly", 0), dataBoost);

                                    overrideMapping.AddFunctionGroup(
                                        partitionID);

                                    partitionID.AddFunction("PathLabel", AssignerRegularity.Queries, -1, asc: AssignerFunctionLocation.OnlyTextMonitor);
                                    partitionID.AddFunction(NoFunctionId);
                                    partitionID.AddFunction(NoFunctionId);
                                    partitionID.AddFunction(blockView);
                                    partitionID.AddFunction(NoFunctionId);
                                    partitionID.AddFunction(NoFunctionId);
                                    partitionID.AddFunction(NoFunctionId);
                                    partitionID.AddFunction(NoFunctionId);
                                    partitionID.AddFunction(NoFunctionId);
                                    partitionID.AddFunction(NoFunctionId);
                                    partitionID.AddFunction(NoFunctionId);
                                    partitionID.AddFunction(NoFunctionId);
                                }
                                else
                                {
                                    FunctionGroup pointView =
                                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection." + sourceCache + "." + sourceCache));

                                    loadObject.AddFunctionGroup(pointView);

                                    // Buses with per-bus pan get pages for six pan parameters.
                                    // Other buses get one entry with an empty parameter name, so
                                    // their page id ends in ".Gain" with no parameter.
                                    string[] initID =
                                        PathRegularityConfig.HasPerBusPanAsBusRoutingDest(cueInfo)
                                            ? new[] {"PanLeftRight", "PanWidth", "PanDivergence", "PanFrontRear", "PanDepth", "PanLFEGain"}
                                            : new[] { string.Empty };

                                    // Only the first page created is attached to the subsection as
                                    // "Page".
                                    bool idSection = true;

                                    for (int queryPartition = 0; queryPartition < initID.Length; ++queryPartition)
                                    {
                                        string polarityCheck = initID[queryPartition];
                                        // Next parameter, wrapping around. PanLFEGain at index 5
                                        // gives (5 + 1) % 6 = 0, which is PanLeftRight.
                                        string osGenerator = initID[(queryPartition + 1) % initID.Length];

                                        foreach (bool partitionUpdate in new[] {true, false})
                                        {
                                            // The Gain variant is built when the bus has per-bus
                                            // level or lacks per-bus pan. The non-Gain variant is
                                            // built when the bus has per-bus pan. So pan and level
                                            // give 12 pages (6 × 2), pan only gives 6 pages, and
                                            // no pan gives one Gain page.
                                            if ((partitionUpdate && (PathRegularityConfig.HasPerBusLevelAsBusRoutingDest(cueInfo)
                                                                 || !PathRegularityConfig.HasPerBusPanAsBusRoutingDest(cueInfo)))
                                                || (!partitionUpdate && PathRegularityConfig.HasPerBusPanAsBusRoutingDest(cueInfo)))
                                            {
                                                BackfeedWrapperBusPageFunctionGroup eventAddress =
                                                    new BackfeedWrapperBusPageFunctionGroup(ws.ToFunctionGroupId ("StripFPPage." + sourceCache + "." + sourceCache + "." + polarityCheck + (partitionUpdate ? "Gain" : string.Empty), 0), dataBoost);

                                                if (idSection)
                                                {
                                                    idSection = false;

                                                    pointView.AddFunctionGroup(
                                                        eventAddress, 
                                                        "Page");
                                                }

                                                // Slots 0 to 2 are the path label, route-in and a
                                                // blank, the same on every routing page.
                                                eventAddress.AddFunction("PathLabel", AssignerRegularity.Queries, -1, asc: AssignerFunctionLocation.OnlyTextMonitor);
                                                eventAddress.AddFunction("RouteIn", child: -2, asc: AssignerFunctionLocation.OnlyTextMonitor);
                                                eventAddress.AddFunction(NoFunctionId);

                                                // Slot 3 is chosen in order. Per-bus level gives
                                                // RouteGain. Per-bus-type level gives the bus name
                                                // plus "RouteGain". A non-Gain page with pan shows
                                                // the pan parameter. Otherwise it shows the bus
                                                // colour, which is what a bus without pan or any
                                                // level gets on its single Gain page.
                                                if (partitionUpdate && PathRegularityConfig.HasPerBusLevelAsBusRoutingDest(cueInfo))
                                                {
                                                    eventAddress.AddFunction("RouteGain", child: -2, asc: AssignerFunctionLocation.OnlyTextMonitor);
                                                }
                                                else if (partitionUpdate && PathRegularityConfig.HasPerBusTypeLevelAsBusRoutingDest(cueInfo))
                                                {
                                                    eventAddress.AddFunction(sourceCache + "RouteGain", child: 0, asc: AssignerFunctionLocation.OnlyTextMonitor);
                                                }
                                                else if (!partitionUpdate && PathRegularityConfig.HasPerBusPanAsBusRoutingDest(cueInfo))
                                                {
                                                    eventAddress.AddFunction(polarityCheck, child: -2, asc: AssignerFunctionLocation.OnlyTextMonitor);
                                                }
                                                else
                                                {
                                                    eventAddress.AddFunction(blockView);
                                                }

                                                // Slot 4 steps to the next parameter's page only
                                                // when there are several parameters.
                                                if (initID.Length > 1)
                                                {
                                                    eventAddress.AddFunction("SelectFunctionPanel" + sourceCache + osGenerator + "Page", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                                                }
                                                else
                                                {
                                                    eventAddress.AddFunction (NoFunctionId);
                                                }

                                                eventAddress.AddFunction (NoFunctionId);
                                                eventAddress.AddFunction (NoFunctionId);
                                                eventAddress.AddFunction (NoFunctionId);

                                                // Last four slots. With pan and level, slots 8 and
                                                // 10 select the current parameter's Gain and
                                                // non-Gain pages. On a backfeed-capable path routed
                                                // to a backfeed bus, backfeed cue and talkback
                                                // wrappers alternate with blanks. Otherwise all four
                                                // are blank.
                                                if (PathRegularityConfig.HasPerBusPanAsBusRoutingDest(cueInfo) && PathRegularityConfig.HasPerBusLevelAsBusRoutingDest(cueInfo))
                                                {
                                                    eventAddress.AddFunction("SelectFunctionPanel" + sourceCache + polarityCheck + "GainPage", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                                                    eventAddress.AddFunction(NoFunctionId);
                                                    eventAddress.AddFunction("SelectFunctionPanel" + sourceCache + polarityCheck + "Page", AssignerRegularity.PanPage, 0, 0, AssignerFunctionLocation.OnlyTimerMonitor);
                                                    eventAddress.AddFunction(NoFunctionId);
                                                }
                                                else if (PathRegularityConfig.HasBackfeedControl (nextAddress) && PathRegularityConfig.IsBackfeedBusRegularity(cueInfo))
                                                {
                                                    eventAddress.AddBackfeedWrapperFunction("Backfeed.Cue");
                                                    eventAddress.AddFunction (NoFunctionId);
                                                    eventAddress.AddBackfeedWrapperFunction("Backfeed.Momentary.Talkback");
                                                    eventAddress.AddFunction (NoFunctionId);
                                                }
                                                else
                                                {
                                                    eventAddress.AddFunction (NoFunctionId);
                                                    eventAddress.AddFunction (NoFunctionId);
                                                    eventAddress.AddFunction (NoFunctionId);
                                                    eventAddress.AddFunction (NoFunctionId);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The routing view always uses the shared View placeholder; no real page is
                    // built for it here.
                    FunctionGroup routingView =
                        new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.RoutingView"));
                    {
                        FunctionGroup subSection =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.RoutingView.RoutingView"));

                        routingView.AddFunctionGroup(
                            subSection);

                        subSection.AddFunctionGroup (
                            versionHeader);

                        FunctionGroup displayState =
                            new FunctionGroup(ws.ToFunctionGroupId ("StripFPSection.PathEvents"));
                        {
                            FunctionGroup outputInit =
                                new FunctionGroup(ws.ToFunctionGroupId ("StripFPSubSection.PathEvents.PathEvents"));

                            displayState.AddFunctionGroup(
                                outputInit);

                            // Without path event control, the shared PathEvents placeholder is
                            // attached.
                            if (!PathRegularityConfig.HasPathEventControl (nextAddress))
                            {
                                outputInit.AddFunctionGroup (
                                    valuesDisposed);
                            }
                            else
                            {
                                FunctionGroup outputForm = 
                                    new FunctionGroup(ws.ToFunctionGroupId ("StripFPPage.PathEvents.PathEvents.PathEvents"));

                                outputInit.AddFunctionGroup(
                                    outputForm);

                                outputForm.AddFunction(CommonFunctionStore.GetDisplayFunctionId(currentColor, LedColourType.DeEsser));
                                // Path event entries sit at slots 1, 8 and 10. Each gets the path
                                // regularity, the specifier's Regular value and an index of 1, 2
                                // or 3.
                                outputForm.AddFunction("PathEvent", nextAddress, ws.Regular, 1);
                                outputForm.AddFunction (NoFunctionId);
                                outputForm.AddFunction (NoFunctionId);
                                outputForm.AddFunction (NoFunctionId);
                                outputForm.AddFunction (NoFunctionId);
                                outputForm.AddFunction (NoFunctionId);
                                outputForm.AddFunction (NoFunctionId);
                                outputForm.AddFunction("PathEvent", nextAddress, ws.Regular, 2);
                                outputForm.AddFunction (NoFunctionId);
                                outputForm.AddFunction("PathEvent", nextAddress, ws.Regular, 3);
                                outputForm.AddFunction (NoFunctionId);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates one paging function per bus routing destination and registers it with the shared
        /// select function for its bus kind. The if chain tests Aux, Stem, Master, MixMinus and
        /// TrackBus in that order, so the first match sets the label. An unknown kind raises an
        /// assertion and is skipped, leaving no dataMap entry; the later dataMap lookup for that
        /// bus then throws.
        /// </summary>
        private void AddPage()
        {
            foreach (AssignerRegularity captionSet in parentUri)
            {
                string sectorConfig;
                BusSelectFunction gridCache;

                if (PathRegularityConfig.IsAux(captionSet))
                {
                    sectorConfig = "Aux";
                    gridCache = GroupSharedFunctions.AuxBusSelectFunction;
                }
                else if (PathRegularityConfig.IsStem(captionSet))
                {
                    sectorConfig = "Stem";
                    gridCache = GroupSharedFunctions.StemBusSelectFunction;
                }
                else if (PathRegularityConfig.IsMaster(captionSet))
                {
                    sectorConfig = "Master";
                    gridCache = GroupSharedFunctions.MasterBusSelectFunction;
                }
                else if (PathRegularityConfig.IsMixMinus(captionSet))
                {
                    sectorConfig = "Mix Minus";
                    gridCache = GroupSharedFunctions.MixMinusBusSelectFunction;
                }
                else if (PathRegularityConfig.IsTrackBus(captionSet))
                {
                    sectorConfig = "Track";
                    gridCache = GroupSharedFunctions.TrackBusSelectFunction;
                }
                else
                {
                    // Skipping here leaves dataMap without this regularity, so UpdateServer's
                    // Config lookup would fail for it.
                    PriroraAssert.Assert(false, "BayGroups BuildBusPagingFunctions() needs support for another regularity");
                    continue;
                }

                // The id is "StripFunctionPanelPaging." plus the bus regularity, and the range id
                // adds ".Range". The label is the bus kind text chosen above.
                PagingFunction dataSystem =
                   new PagingFunction("StripFunctionPanelPaging." + captionSet.ToString(),
                                      AssignerRegularity.BlankPath,
                                      0,
                                      0,
                                      sectorConfig,
                                      captionSet,
                                      "StripFunctionPanelPaging." + captionSet.ToString() + ".Range"
                                     );

                gridCache.RegisterPagingFunction(dataSystem);
                // The indexer overwrites, so a regularity repeated in parentUri leaves the last
                // created function in the map.
                dataMap[captionSet] = dataSystem;
            }
        }

        #endregion

        /// <summary>
        /// Single-field struct carrying the current specifier into DisposeStore by ref.
        /// </summary>
        private struct MenuOptions
        {
            public FunctionGroupSpecifier captionSet;
        }

        /// <summary>
        /// Builds a DAW control page whose id suffix comes from captionSet, under the specifier in
        /// versionCache. Slot 0 is CentreScrib on the DawFunctionPanel regularity, at the port
        /// DawPortChanMapping gives for the specifier's Regular value. Slots 1 to 4 are
        /// generatorID, a display of rootManager, VPot and urlInitialized, followed by seven blanks
        /// for twelve in all. It returns whatever the last chained AddFunction call yields, and the
        /// ref parameter is only read.
        /// </summary>
        private static FunctionGroup DisposeStore(
            string captionSet,
            string urlInitialized,
            string generatorID,
            string rootManager, ref MenuOptions versionCache)
        {
            return new FunctionGroup(

                versionCache.captionSet.ToFunctionGroupId("StripFPSection.DawControl.Page." + captionSet))
                .AddFunction ("CentreScrib", AssignerRegularity.DawFunctionPanel, DawPortChanMapping.PortForDawChan (versionCache.captionSet.Regular))
                .AddFunction (generatorID)
                .AddFunction(CommonFunctionStore.GetDisplayFunctionId(rootManager))
                .AddFunction ("VPot")
                .AddFunction (urlInitialized)
                .AddFunction (NoFunctionId)
                .AddFunction (NoFunctionId)
                .AddFunction (NoFunctionId)
                .AddFunction (NoFunctionId)
                .AddFunction (NoFunctionId)
                .AddFunction (NoFunctionId)
                .AddFunction (NoFunctionId);

        }
    }
}
