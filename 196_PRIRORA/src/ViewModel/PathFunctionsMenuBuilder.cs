using System.Collections.Generic;
using System.Globalization;
using PRIRORA.DisplayUtils;
using PRIRORA.ViewModel.MenuLists;
using Options;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UIConfig;
using PRIRORA.UIFramework;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using AssignerRegularity = PRIRORA.NetworkTypes.AssignerRegularity;
using System.Linq;
using AssignerFunctionLocation = PRIRORA.NetworkTypes.AssignerFunctionLocation;

namespace ViewModel
{
  /// <summary>
  /// Builds the "Path Functions" soft-key menu. Each path type becomes one group, and each visible
  /// path in that type becomes a node holding the functions that type supports.
  /// </summary>
  sealed class PathFunctionsMenuBuilder : MenuBuilderBase
  {
    public const int versionCache = 12;

    private static readonly AssignerRegularity[] queryDisposed;

    static PathFunctionsMenuBuilder()
    {
      // The console options are read once, when the type is first used. An option changed after
      // that does not change which path types are offered. When HasDryPaths is set, each base type
      // below is paired with its B variant.
      var faderTypes = !Options.Options.HasDryPaths
        ? new List<AssignerRegularity> { AssignerRegularity.FaderType }
        : new List<AssignerRegularity> { AssignerRegularity.FaderType, AssignerRegularity.SourceBFaderType };

      var outputTypes = !Options.Options.HasDryPaths
        ? new List<AssignerRegularity> { AssignerRegularity.OutputPath }
        : new List<AssignerRegularity> { AssignerRegularity.OutputPath, AssignerRegularity.OutputBFaderType };

      var destinationTypes = !Options.Options.HasDryPaths
        ? new List<AssignerRegularity> { AssignerRegularity.RouteDestinationPath }
        : new List<AssignerRegularity> { AssignerRegularity.RouteDestinationPath, AssignerRegularity.DestinationBFaderType };

      var monitorTypes = !Options.Options.HasDryPaths
        ? new List<AssignerRegularity> { AssignerRegularity.Monitor }
        : new List<AssignerRegularity> { AssignerRegularity.Monitor, AssignerRegularity.TalkbackMonitorType };

      // The order of this list is the order of the groups in the menu: faders, then outputs, then
      // destinations, then monitors, then the types enabled by options. UnityGainComponent is
      // always added last.
      var menuPathTypes = new List<AssignerRegularity> { }
        .Concat(faderTypes)
        .Concat(outputTypes)
        .Concat(destinationTypes)
        .Concat(monitorTypes)
        .ToList();

      if (Options.Options.HasMatrices)
        menuPathTypes.Add(AssignerRegularity.FaderHdType);

      if (Options.Options.HasTalkbackPaths)
        menuPathTypes.Add(AssignerRegularity.TalkbackOutput);

      if (Options.Options.HasSoloBussesAndChans)
        menuPathTypes.Add(AssignerRegularity.DestinationBus);

      if (Options.Options.HasTrackBusPaths)
        menuPathTypes.Add(AssignerRegularity.TrackerBusPath);

      if (Options.Options.HasMixMinusPaths)
        menuPathTypes.Add(AssignerRegularity.MixMinusOutput);

      menuPathTypes.Add(AssignerRegularity.UnityGainComponent);
      // Shared by every instance and never rebuilt. CheckTemplate and JoinAction always work on
      // this same set of types.
      queryDisposed = menuPathTypes.ToArray();
    }

    private readonly object namesToken = new object();

    public PathFunctionsMenuBuilder()
    {
    }

    public void CheckTemplate()
    {
      // Registers the same path types that JoinAction lists, so PathLabelsMonitor tracks the
      // labels for every type the menu can show.
      PathLabelsMonitor.MonitorRegularities(queryDisposed);
    }

    /// <summary>
    /// Gets the label shown for a path. If PathLabelsMonitor has no label, it falls back to the
    /// display number. For example, display 7 with no label gives "7", formatted the same in every
    /// culture.
    /// </summary>
    string ClearAssembly(AssignerRegularity captionSet, int urlInitialized, int generatorID)
    {
      var name = PathLabelsMonitor.GetPathLabel(captionSet, urlInitialized);

      return name ?? generatorID.ToString(CultureInfo.InvariantCulture);
    }

    public MenuListNode JoinAction()
    {
      // A new root is built on every call, so each call returns a fresh tree.
      var coluimnsMenuRoot = NavigateBuilder("Path Functions");

      lock (namesToken)
      {
        // The console family decides which builder fills each path node. Live consoles get select,
        // input select, mute, insert and talkback-in. Other consoles get mute, talkback, tone,
        // ident, inserts, cue and backfeed.
        if (Options.Options.IsLiveFamily)
          UnregisterPage(coluimnsMenuRoot, queryDisposed, GenerateForm);
        else
          UnregisterPage(coluimnsMenuRoot, queryDisposed, CopyPage);

        return coluimnsMenuRoot;
      }
    }

    /// <summary>
    /// Adds one group per path type, in the order given. A type that has no path nodes is left out.
    /// </summary>
    void UnregisterPage(MenuListNode captionSet, AssignerRegularity[] urlInitialized,
                                     PathFunctionsAdder generatorID)
    {
      var preferSetsRoot = false;

      foreach (var regularities in urlInitialized)
      {
        var siblingChilds = CleanGroup(regularities, generatorID);

        // A group can be null, when the type supports no function at all, or it can have no
        // children. Either way it is skipped, so the menu never shows an empty group.
        if (siblingChilds != null && siblingChilds.ReadOnlyChildren.Count > 0)
        {
          captionSet.AddChild(siblingChilds);
          preferSetsRoot = true;
        }
      }

      //add registry node if its live family
      if (Options.Options.IsLiveFamily & preferSetsRoot)
      {
        var registryRoot = EditRegistry();
        captionSet.InsertChild(0, registryRoot);
      }
    }

    /// <summary>
    /// Builds the group for one path type. Returns null when the builder reports that the type has
    /// no functions.
    /// </summary>
    MenuListNode CleanGroup(AssignerRegularity captionSet, PathFunctionsAdder urlInitialized)
    {
      lock (namesToken)
      {
        // This is a probe call. With a null parent, the builders add nothing and only return
        // whether any function applies to the type, so unsupported types cost no per-path work.
        if (!urlInitialized(null, captionSet, 0, null))
          return null;

        var fieldGeneratorMenu = NavigateBuilder(captionSet.LongLabel());
        var displayToRegular = PathNumMapViewer.TheViewer.GetDisplayToRegular(captionSet);
        var paths = PathNumMapViewer.TheViewer.GetVisibleDisplayNumbers(captionSet);
        // The loop runs once per entry in the display-to-regular map. It reads paths by the same
        // count, so paths must hold at least that many entries.
        int n = displayToRegular.Count;

        for (int i = 1; i <= n; i++)
        {
          int display = paths[i - 1];
          // Menu items carry the regular number, while the label uses the display number. For
          // example, display 3 mapped to regular 17 is labelled from path 17, or "3" if that path
          // has no label.
          int regular = displayToRegular[display];
          var fullName = ClearAssembly(captionSet, regular, display);

          urlInitialized(fieldGeneratorMenu, captionSet, regular, fullName);
        }

        // The display numbers and the constant 12 are passed on to FragmentNodeItems. Its result,
        // not the flat group, is what the menu receives.
        return fieldGeneratorMenu.FragmentNodeItems(paths, versionCache);
      }
    }

    /// <summary>
    /// Function builder for non-live consoles. A null contextRegion means probe mode: only the
    /// return value is computed and no nodes are built. The return value is true when the type has
    /// at least one of these functions.
    /// </summary>
    bool CopyPage(MenuListNode contextRegion, AssignerRegularity providerName,
                               int screenFragmentRegular, string coverRoot)
    {
      var replaceRoot = false;

      MenuListNode mapContainer = null;
      if (contextRegion != null)
        mapContainer = NavigateBuilder(coverRoot);

      // Each check sets the flag whether or not a node is being built, so probe mode and build
      // mode give the same answer for the same type.
      if (PathRegularityConfig.HasMute(providerName))
      {
        replaceRoot = true;
        if (mapContainer != null)
        {
          var showLethalRoot = new SoftKeyFunctionMenuItem("Mute", "FaderMute", providerName,
                                                           screenFragmentRegular,
                                                           0, AssignerFunctionLocation.SoftKey2,
                                                           true, coverRoot);
          mapContainer.AddChild(new FunctionMenuListNode(showLethalRoot));
        }
      }

      // One capability adds four functions together: talkback, local talkback, ident and tone.
      if (PathRegularityConfig.HasToneIdTbInject(providerName))
      {
        replaceRoot = true;
        if (mapContainer != null)
        {
          var queryForBuilder = new SoftKeyFunctionMenuItem("Talkback", "Momentary.Talkback", providerName,
                                                           screenFragmentRegular,
                                                           0, AssignerFunctionLocation.SoftKey2,
                                                           true, coverRoot);
          mapContainer.AddChild(new FunctionMenuListNode(queryForBuilder));
          var queryForJsonBuilder = new SoftKeyFunctionMenuItem("Local Talkback", "Momentary.LocalTalkback",
                                                               providerName, screenFragmentRegular,
                                                                 0,
                                                                AssignerFunctionLocation.SoftKey2, true, coverRoot);
          mapContainer.AddChild(new FunctionMenuListNode(queryForJsonBuilder));
          var pickerFunctionBuilder = new SoftKeyFunctionMenuItem("Ident", "Ident",
                                                                  providerName, screenFragmentRegular,
                                                                 0,
                                                                  AssignerFunctionLocation.SoftKey2, true, coverRoot);
          mapContainer.AddChild(new FunctionMenuListNode(pickerFunctionBuilder));
          var navigateRoot = new SoftKeyFunctionMenuItem("Tone", "Tone", providerName,
                                                         screenFragmentRegular,
                                                        0, AssignerFunctionLocation.SoftKey2,
                                                         true, coverRoot);
          mapContainer.AddChild(new FunctionMenuListNode(navigateRoot));
        }
      }

      if (PathRegularityConfig.HasInputTone(providerName))
      {
        replaceRoot = true;
        if (mapContainer != null)
        {
          var refreshRoot = new SoftKeyFunctionMenuItem("Input Tone", "InputTone", providerName,
                                                        screenFragmentRegular,
                                                        0, AssignerFunctionLocation.SoftKey2, true,
                                                        coverRoot);
          mapContainer.AddChild(new FunctionMenuListNode(refreshRoot));
        }
      }

      if (PathRegularityConfig.HasOneOrMoreInserts(providerName))
      {
        replaceRoot = true;
        if (mapContainer != null)
        {
          var populateRoot = new SoftKeyFunctionMenuItem("Insert", "InsertInA", providerName,
                                                        screenFragmentRegular, 0,
                                                        AssignerFunctionLocation.SoftKey2, true, coverRoot);
          mapContainer.AddChild(new FunctionMenuListNode(populateRoot));
          // The second insert is offered only alongside the first, because it sits inside the
          // one-or-more-inserts check.
          if (PathRegularityConfig.HasTwoInserts(providerName))
          {
            var showRoot = new SoftKeyFunctionMenuItem("InsertB", "InsertInB", providerName,
                                                        screenFragmentRegular, 0,
                                                        AssignerFunctionLocation.SoftKey2, true, coverRoot);
            mapContainer.AddChild(new FunctionMenuListNode(showRoot));
          }
        }
      }

      if (PathRegularityConfig.HasCueInput(providerName))
      {
        replaceRoot = true;
        if (mapContainer != null)
        {
          var updateRoot = new SoftKeyFunctionMenuItem("Cue", "Cue", providerName, screenFragmentRegular,
                                                       0, AssignerFunctionLocation.SoftKey2, true,
                                                       coverRoot);
          mapContainer.AddChild(new FunctionMenuListNode(updateRoot));
        }
      }

      // In probe mode mapContainer is null, so AddPartition only reports. Its result still counts
      // toward whether this path node is kept.
      replaceRoot |= AddPartition(mapContainer, providerName, screenFragmentRegular, coverRoot);

      // The path node is attached only when at least one function applied, so paths that have
      // nothing to offer do not appear.
      if (contextRegion != null && replaceRoot)
        contextRegion.AddChild(mapContainer);

      return replaceRoot;
    }

    /// <summary>
    /// Adds a "Backfeed Controls" submenu under the path node. It follows the same null-means-probe
    /// rule as CopyPage.
    /// </summary>
    bool AddPartition(MenuListNode replaceRelationshipsRoot, AssignerRegularity providerName,
                                   int screenFragmentRegular, string coverRoot)
    {
      var replaceRoot = false;

      MenuListNode prepareRootCfcClear = null;
      if (replaceRelationshipsRoot != null)
        prepareRootCfcClear = NavigateBuilder("Backfeed Controls");

      if (PathRegularityConfig.HasBackfeedControl(providerName))
      {
        replaceRoot = true;
        if (prepareRootCfcClear != null)
        {
          var populateRoot = new SoftKeyFunctionMenuItem("AutoCue", "AutoCue", providerName,
                                                        screenFragmentRegular, 0,
                                                        AssignerFunctionLocation.SoftKey2, true, coverRoot);

          prepareRootCfcClear.AddChild(new FunctionMenuListNode(populateRoot));

          var showRoot = new SoftKeyFunctionMenuItem("BF Cue", "Backfeed.Cue", providerName,
                                                        screenFragmentRegular, 0,
                                                        AssignerFunctionLocation.SoftKey2, true, coverRoot);

          prepareRootCfcClear.AddChild(new FunctionMenuListNode(showRoot));

          var refreshRoot = new SoftKeyFunctionMenuItem("BF Solo", "Backfeed.OutputSolo", providerName,
                                                        screenFragmentRegular, 0,
                                                        AssignerFunctionLocation.SoftKey2, true, coverRoot);

          prepareRootCfcClear.AddChild(new FunctionMenuListNode(refreshRoot));

          var populateRoot2 = new SoftKeyFunctionMenuItem("BF TB", "Backfeed.Momentary.Talkback", providerName,
                                                        screenFragmentRegular, 0,
                                                        AssignerFunctionLocation.SoftKey2, true, coverRoot);

          prepareRootCfcClear.AddChild(new FunctionMenuListNode(populateRoot2));

          var refreshRoot2 = new SoftKeyFunctionMenuItem("BF Local TB", "Backfeed.Momentary.LocalTalkback", providerName,
                                                        screenFragmentRegular, 0,
                                                        AssignerFunctionLocation.SoftKey2, true, coverRoot);

          prepareRootCfcClear.AddChild(new FunctionMenuListNode(refreshRoot2));

          var refreshRoot3 = new SoftKeyFunctionMenuItem("BF Tone", "Backfeed.Tone", providerName,
                                                        screenFragmentRegular, 0,
                                                        AssignerFunctionLocation.SoftKey2, true, coverRoot);

          prepareRootCfcClear.AddChild(new FunctionMenuListNode(refreshRoot3));
          var executeRoot = new SoftKeyFunctionMenuItem("BF Ident", "Backfeed.Ident", providerName,
                                                        screenFragmentRegular, 0,
                                                        AssignerFunctionLocation.SoftKey2, true, coverRoot);

          prepareRootCfcClear.AddChild(new FunctionMenuListNode(executeRoot));
        }
      }

      // The submenu is attached only if the type has backfeed control, so an empty submenu is
      // never added.
      if (replaceRelationshipsRoot != null && replaceRoot)
        replaceRelationshipsRoot.AddChild(prepareRootCfcClear);

      return replaceRoot;
    }

    /// <summary>
    /// These items use ActiveSelectedPath with path 0 instead of a specific path, so they act on
    /// whichever path is currently selected.
    /// </summary>
    MenuListNode EditRegistry()
    {
      var screenEntryId = NavigateBuilder("Selected Path");

      // Selected Path
      var switchOwner = new SoftKeyFunctionMenuItem("Input B Toggle", "SelectedPathSourceBInToggle",
                                                    AssignerRegularity.ActiveSelectedPath, 0,
                                                    0, AssignerFunctionLocation.SelectPathFaderLevel, true);

      screenEntryId.AddChild(new FunctionMenuListNode(switchOwner));

      var queryExecuter = new SoftKeyFunctionMenuItem("Path Global Recall Safe", "SelectedPathSnapshotProtect",
                                                    AssignerRegularity.ActiveSelectedPath, 0,
                                                    0, AssignerFunctionLocation.SelectPathFaderLevel, true);

      screenEntryId.AddChild(new FunctionMenuListNode(queryExecuter));

      return screenEntryId;
    }

    /// <summary>
    /// Adds an "Input Select" submenu with A, B and B-toggle directly under the given node. It is
    /// only for types whose A and B inputs cancel each other out. It follows the same
    /// null-means-probe rule.
    /// </summary>
    bool TogglePlugin(MenuListNode contextRegion, AssignerRegularity providerName,
                               int screenFragmentRegular, string coverRoot)
    {
      var replaceRoot = false;

      if (PathRegularityConfig.HasIntercancellingABInputs(providerName))
      {
        replaceRoot = true;
        if (contextRegion != null)
        {
          var catalogIteratorMenu = NavigateBuilder("Input Select");

          var queryWatcher = new SoftKeyFunctionMenuItem("Input A",
                                                         "PressHold.SourceAIn", providerName, screenFragmentRegular,
                                                         0, AssignerFunctionLocation.SoftKey2,
                                                         true, coverRoot);

          catalogIteratorMenu.AddChild(new FunctionMenuListNode(queryWatcher));

          var queryWatcher2 = new SoftKeyFunctionMenuItem("Input B",
                                                         "PressHold.SourceBIn", providerName, screenFragmentRegular,
                                                         0, AssignerFunctionLocation.SoftKey2,
                                                         true, coverRoot);

          catalogIteratorMenu.AddChild(new FunctionMenuListNode(queryWatcher2));

          var queryWatcher3 = new SoftKeyFunctionMenuItem("Input B Toggle",
                                                         "PressHold.SourceBInToggle", providerName, screenFragmentRegular,
                                                         0, AssignerFunctionLocation.SoftKey2,
                                                         true, coverRoot);

          catalogIteratorMenu.AddChild(new FunctionMenuListNode(queryWatcher3));

          contextRegion.AddChild(catalogIteratorMenu);
        }
      }

      return replaceRoot;
    }

    /// <summary>
    /// Function builder for live consoles. Items appear in this order: Select Path, Input Select,
    /// Mute, inserts, TB IN. A null contextRegion means probe mode.
    /// </summary>
    bool GenerateForm(MenuListNode contextRegion, AssignerRegularity providerName,
                               int screenFragmentRegular, string coverRoot)
    {
      MenuListNode toolbarRelationshipsRoot = null;
      if (contextRegion != null)
        toolbarRelationshipsRoot = NavigateBuilder(coverRoot);

      var replaceRoot = false;
      if (PathRegularityConfig.IsLayerablePath(providerName))
      {
        replaceRoot = true;
        if (toolbarRelationshipsRoot != null)
        {

          //SELECT PATH FOR CONSOLE
          var repeatableBuilder = new SoftKeyFunctionMenuItem("Select Path", "Follow.IsMasterSelectedPath",
                                                              providerName,
                                                              screenFragmentRegular, 0,
                                                              AssignerFunctionLocation.SelectPathFaderLevel, true, coverRoot,
                                                              null, "Select");
          toolbarRelationshipsRoot.AddChild(new FunctionMenuListNode(repeatableBuilder));
        }
      }

      // toolbarRelationshipsRoot is null in probe mode, so TogglePlugin only reports in that case.
      replaceRoot |= TogglePlugin(toolbarRelationshipsRoot, providerName, screenFragmentRegular, coverRoot);

      if (PathRegularityConfig.HasMute(providerName))
      {
        replaceRoot = true;
        if (toolbarRelationshipsRoot != null)
        {
          var showLethalRoot = new SoftKeyFunctionMenuItem("Mute", "FaderMute", providerName,
                                                           screenFragmentRegular,
                                                           0, AssignerFunctionLocation.SoftKey2,
                                                           true, coverRoot);
          toolbarRelationshipsRoot.AddChild(new FunctionMenuListNode(showLethalRoot));
        }
      }

      if (PathRegularityConfig.HasOneOrMoreInserts(providerName))
      {
          replaceRoot = true;
          if (toolbarRelationshipsRoot != null)
          {
            // With two inserts the first is labelled "Insert A", to pair with "Insert B". With
            // only one it is just "Insert".
            var repeatableBuilder = new SoftKeyFunctionMenuItem(PathRegularityConfig.HasTwoInserts(providerName) ? "Insert A" : "Insert", "InsertInA", providerName,
                                                          screenFragmentRegular, 0,
                                                          AssignerFunctionLocation.SoftKey2, true, coverRoot);
            toolbarRelationshipsRoot.AddChild(new FunctionMenuListNode(repeatableBuilder));
            if (PathRegularityConfig.HasTwoInserts(providerName))
            {
              var cacheToolbar = new SoftKeyFunctionMenuItem("Insert B", "InsertInB", providerName,
                                                            screenFragmentRegular, 0,
                                                            AssignerFunctionLocation.SoftKey2, true, coverRoot);
              toolbarRelationshipsRoot.AddChild(new FunctionMenuListNode(cacheToolbar));
            }
          }
      }

      if (PathRegularityConfig.HasTalkbackInject(providerName))
      {
        replaceRoot = true;
        if (toolbarRelationshipsRoot != null)
        {
          var populateRoot2 = new SoftKeyFunctionMenuItem("TB IN", "MomentaryTalkbackSwitch", providerName,
                                                        screenFragmentRegular, 0,
                                                        AssignerFunctionLocation.SoftKey2, true, coverRoot);
          toolbarRelationshipsRoot.AddChild(new FunctionMenuListNode(populateRoot2));
        }
      }

      // The path node is attached only when at least one function applied.
      if (contextRegion != null && replaceRoot)
        contextRegion.AddChild(toolbarRelationshipsRoot);

      return replaceRoot;
    }

    /// <summary>
    /// Signature shared by CopyPage and GenerateForm. When parentNode is null the call is a probe
    /// that builds nothing and only returns whether the regularity has any function.
    /// </summary>
    private delegate bool PathFunctionsAdder(MenuListNode parentNode, AssignerRegularity regularity,
                                                    int regular, string pathLabel);
  }
}
