/*
 * Builds the assigner layout for the overview screen: a tree of control groups naming each
 * on-screen control, and a matching tree of function groups naming what fills each slot. Both
 * overrides run three builders in turn, for the main screen buttons, the per-strip panels and the
 * per-strip select switches. Strip control groups repeat for sixteen banks named OverviewBank01 to
 * OverviewBank16. Strip function groups are built once per layerable path regularity specifier,
 * and absent features get NoFunctionId so each panel keeps the slot count of its control group.
 * The static specifiers fix the regularity, bank and index from which the main-screen group IDs
 * are derived.
 */
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using static PRIRORA.NetworkTypes.AssignerFunctionLocation;

namespace PRIRORA.OverviewScreen.Shared.AssignerConfig.GroupBuilders
{
  public class OverviewGroups : GroupBuilder
  {
    /// <summary>
    /// Banks run from 1 to NumBanks inclusive, and the same value is passed as the bank count to
    /// GetControlGroupSpecifiers and GetFunctionGroupSpecifiers, so changing it changes both the
    /// bank names generated and those requests.
    /// </summary>
    const int NumBanks = 16;

    public OverviewGroups()
    {
    }

    /// <summary>
    /// Overview regularity, bank 1, index 0; every main-screen control group ID is derived from
    /// this one specifier. Static readonly initialisers run in textual order, so both specifiers
    /// must stay declared above the IDs built from them.
    /// </summary>
    static readonly ControlGroupSpecifier s_controlGroupSpecifier =
        new ControlGroupSpecifier(AssignerRegularity.Overview, bank: 1, 0);

    /// <summary>
    /// Main-screen function groups use the Global regularity at bank 0, index 0, unlike the control
    /// side's Overview at bank 1, so the two trees carry different specifiers even where their
    /// sub-group names match.
    /// </summary>
    static readonly FunctionGroupSpecifier s_functionGroupSpecifier =
        new FunctionGroupSpecifier(AssignerRegularity.Global, bank: 0, 0);

    /// <summary>
    /// Root of the main control tree; its name is also the prefix of the LinkMode control added to
    /// it.
    /// </summary>
    public static readonly ControlGroupId TopLevelControlGroupId =
        s_controlGroupSpecifier.ToControlGroupId("OverviewScreenControls");

    /// <summary>
    /// Root of the main function tree, the counterpart of TopLevelControlGroupId; both are fixed
    /// when the type is initialised.
    /// </summary>
    public static readonly FunctionGroupId TopLevelFunctionGroupId =
        s_functionGroupSpecifier.ToFunctionGroupId("OverviewScreenFunctions");

    /// <summary>
    /// Runs the main, strip and global-strip control builders in that order; they share only the
    /// static specifiers and NumBanks.
    /// </summary>
    protected override void BuildControlGroups()
    {
      BuildMainControlGroups();
      BuildStripControlGroups();
      BuildGlobalStripControlGroups();
    }

    /// <summary>
    /// Produces the function side for the same three areas that BuildControlGroups covers.
    /// </summary>
    protected override void BuildFunctionGroups()
    {
      BuildMainFunctionGroups();
      BuildStripFunctionGroups();
      BuildGlobalStripFunctionGroups();
    }

    /// <summary>
    /// Builds the fixed main-screen control tree: the root holding LinkMode plus two sub-groups,
    /// all under the Overview specifier.
    /// </summary>
    void BuildMainControlGroups()
    {
      // The single LinkMode control at the root lines up with the single PathLink.Mode function at
      // the root of the main function tree.
      var mainControlGroup = new ControlGroup(TopLevelControlGroupId);

      mainControlGroup.AddControl("OverviewScreenControls.LinkMode");

      // Twelve controls: view selection for input, output and tile, then paging with Min and Max
      // for each view; BuildMainFunctionGroups adds twelve functions in the same order.
      var overviewRootButtonsGroup = new ControlGroup(
          s_controlGroupSpecifier.ToControlGroupId("OverviewRootButtons"));
      mainControlGroup.AddControlGroup(overviewRootButtonsGroup);
      overviewRootButtonsGroup.AddControl("OverviewRootButtons.InputViewSelected");
      overviewRootButtonsGroup.AddControl("OverviewRootButtons.OutputViewSelected");
      overviewRootButtonsGroup.AddControl("OverviewRootButtons.TileViewSelected");
      overviewRootButtonsGroup.AddControl("OverviewRootButtons.InputPaging");
      overviewRootButtonsGroup.AddControl("OverviewRootButtons.InputPagingMin");
      overviewRootButtonsGroup.AddControl("OverviewRootButtons.InputPagingMax");
      overviewRootButtonsGroup.AddControl("OverviewRootButtons.OutputPaging");
      overviewRootButtonsGroup.AddControl("OverviewRootButtons.OutputPagingMin");
      overviewRootButtonsGroup.AddControl("OverviewRootButtons.OutputPagingMax");
      overviewRootButtonsGroup.AddControl("OverviewRootButtons.TilePaging");
      overviewRootButtonsGroup.AddControl("OverviewRootButtons.TilePagingMin");
      overviewRootButtonsGroup.AddControl("OverviewRootButtons.TilePagingMax");

      // Seven output-type buttons, in the same order as the seven DisplayOutput functions added to
      // the matching function group.
      var outputTypeBtnGrp = new ControlGroup(
          s_controlGroupSpecifier.ToControlGroupId("OverviewZoomOutputTypeButtons"));
      mainControlGroup.AddControlGroup(outputTypeBtnGrp);

      outputTypeBtnGrp.AddControl("OverviewZoomOutputTypeButtons.DisplayOutputAll");
      outputTypeBtnGrp.AddControl("OverviewZoomOutputTypeButtons.DisplayOutputPerAux");
      outputTypeBtnGrp.AddControl("OverviewZoomOutputTypeButtons.DisplayOutputPerMaster");
      outputTypeBtnGrp.AddControl("OverviewZoomOutputTypeButtons.DisplayOutputPerMixMinus");
      outputTypeBtnGrp.AddControl("OverviewZoomOutputTypeButtons.DisplayOutputPerStem");
      outputTypeBtnGrp.AddControl("OverviewZoomOutputTypeButtons.DisplayOutputPerTrackBus");
      outputTypeBtnGrp.AddControl("OverviewZoomOutputTypeButtons.DisplayOutputPerVca");
    }
    
    /// <summary>
    /// Builds, for each bank and each overview-strip specifier, a strip control group with fader,
    /// dynamics, lower and meter sub-panels.
    /// </summary>
    void BuildStripControlGroups()
    {
      for (int bankIndex = 1; bankIndex <= NumBanks; bankIndex++)
      {
        // D2 pads the bank number to two digits, so bank 1 gives OverviewBank01 and bank 16 gives
        // OverviewBank16; this stem prefixes the group ID and every control name in the bank.
        var bankNameStem = "OverviewBank" + bankIndex.ToString("D2");

        // The specifier request does not use bankIndex, so each bank iterates the same
        // overview-strip specifiers and only the name stem differs between banks.
        foreach (var controlGroupSpecifier in GetControlGroupSpecifiers(
                        AssignerRegularity.OverviewStrip, bank: 1, NumBanks, index: 0, null))
        {
          // Six direct controls, matching by position the six direct entries, IsMasterSelectedPath
          // through PathIsLive or their blanks, that BuildStripFunctionGroups adds to each strip
          // function group.
          var stripGroup = new ControlGroup(controlGroupSpecifier.ToControlGroupId(bankNameStem));

          stripGroup
            .AddControl($"{bankNameStem}.StripControls.Selected")
            .AddControl($"{bankNameStem}.StripControls.AutomixOn")
            .AddControl($"{bankNameStem}.StripControls.AfvFader")
            .AddControl($"{bankNameStem}.StripControls.PaFader")
            .AddControl($"{bankNameStem}.StripControls.DspDeallocated")
            .AddControl($"{bankNameStem}.StripControls.PathLive");

          // Sub-group IDs reuse the strip's specifier and extend the stem, for example
          // OverviewBank01.StripControls.FaderPanel. Of the nine fader controls, AutomationSafe
          // sits in the sixth position, whose function slot is NoFunctionId in both branches of
          // the function builder.
          var faderPanelGroup = new ControlGroup(
              controlGroupSpecifier.ToControlGroupId($"{bankNameStem}.StripControls.FaderPanel"));
          stripGroup.AddControlGroup(faderPanelGroup);
          faderPanelGroup.AddControl($"{bankNameStem}.StripControls.FaderPanel.Gain");
          faderPanelGroup.AddControl($"{bankNameStem}.StripControls.FaderPanel.Afl");
          faderPanelGroup.AddControl($"{bankNameStem}.StripControls.FaderPanel.Query");
          faderPanelGroup.AddControl($"{bankNameStem}.StripControls.FaderPanel.Mute");
          faderPanelGroup.AddControl($"{bankNameStem}.StripControls.FaderPanel.Pfl");
          faderPanelGroup.AddControl($"{bankNameStem}.StripControls.FaderPanel.AutomationProtect");
          faderPanelGroup.AddControl($"{bankNameStem}.StripControls.FaderPanel.AutomationSafe");
          faderPanelGroup.AddControl($"{bankNameStem}.StripControls.FaderPanel.AutomationInWrite");
          faderPanelGroup.AddControl($"{bankNameStem}.StripControls.FaderPanel.AutomationEnabled");

          var dynamicsPanelGroup = new ControlGroup(
                  controlGroupSpecifier.ToControlGroupId($"{bankNameStem}.StripControls.DynamicsPanel"));
          stripGroup.AddControlGroup(dynamicsPanelGroup);
          // Note: The order of the first eight controls (the first four columns of dynamics
          // buttons) must match the descending order of the displayed dynamics process IDs in
          // DynamicsPanelViewModel.GetDynamicsButtonViewModels()
          dynamicsPanelGroup
            .AddControl($"{bankNameStem}.StripControls.DynamicsPanel.Dynamics1Compressor")
            .AddControl($"{bankNameStem}.StripControls.DynamicsPanel.Dynamics2Compressor")
            .AddControl($"{bankNameStem}.StripControls.DynamicsPanel.Dynamics1Gate")
            .AddControl($"{bankNameStem}.StripControls.DynamicsPanel.Dynamics2Gate")
            .AddControl($"{bankNameStem}.StripControls.DynamicsPanel.Dynamics1GateIn")
            .AddControl($"{bankNameStem}.StripControls.DynamicsPanel.Dynamics2GateIn")
            .AddControl($"{bankNameStem}.StripControls.DynamicsPanel.Dynamics1DeEsserMode")
            .AddControl($"{bankNameStem}.StripControls.DynamicsPanel.Dynamics2DeEsserMode");

          // Three lower-panel controls: insert box, name and colour, matching InsertInA or a
          // blank, then PathLabel and PathColourLed.
          var lowerPanelGroup = new ControlGroup(
                  controlGroupSpecifier.ToControlGroupId($"{bankNameStem}.StripControls.LowerPanel"));
          stripGroup.AddControlGroup(lowerPanelGroup);
          lowerPanelGroup.AddControl($"{bankNameStem}.StripControls.LowerPanel.Insert.InsertBox");
          lowerPanelGroup.AddControl($"{bankNameStem}.StripControls.LowerPanel.ChannelName");
          lowerPanelGroup.AddControl($"{bankNameStem}.StripControls.LowerPanel.ChannelColour");

          // Six meter controls: the signal meter followed by five source, record-return and
          // routed-offline status controls, matching the six slots MakeMetersDisplayFunctionGroup
          // returns in every branch.
          var meterPanelGroup = new ControlGroup(
                  controlGroupSpecifier.ToControlGroupId($"{bankNameStem}.StripControls.MeterPanel"));
          stripGroup.AddControlGroup(meterPanelGroup);
          meterPanelGroup.AddControl($"{bankNameStem}.StripControls.MeterPanel.SignalMeter");
          meterPanelGroup.AddControl($"{bankNameStem}.StripControls.MeterPanel.RoutedOfflineStatus.SourceABSelect");
          meterPanelGroup.AddControl($"{bankNameStem}.StripControls.MeterPanel.RoutedOfflineStatus.RecordReturnActive");
          meterPanelGroup.AddControl($"{bankNameStem}.StripControls.MeterPanel.RoutedOfflineStatus.InputA");
          meterPanelGroup.AddControl($"{bankNameStem}.StripControls.MeterPanel.RoutedOfflineStatus.InputB");
          meterPanelGroup.AddControl($"{bankNameStem}.StripControls.MeterPanel.RoutedOfflineStatus.RecordReturn");
        }
      }
    }
    
    /// <summary>
    /// Builds one single-control group per bank and overview-strip specifier.
    /// </summary>
    void BuildGlobalStripControlGroups()
    {
      for (int bankIndex = 1; bankIndex <= NumBanks; bankIndex++)
      {
        // The stem here already includes .GlobalStripControls, so bank 3 gives group name
        // OverviewBank03.GlobalStripControls and control
        // OverviewBank03.GlobalStripControls.SelectSwitch.
        var bankNameStem = "OverviewBank" + bankIndex.ToString("D2") + ".GlobalStripControls";

        foreach (var controlGroupSpecifier in GetControlGroupSpecifiers(
                      AssignerRegularity.OverviewStrip, bank: 1, NumBanks, index: 0, null))
        {
          // Each global group holds one control, matching the one SelectSwitch function that
          // BuildGlobalStripFunctionGroups adds per bank.
          var globalGroup = new ControlGroup(controlGroupSpecifier.ToControlGroupId(bankNameStem));

          globalGroup.AddControl($"{bankNameStem}.SelectSwitch");
        }
      }
    }

    /// <summary>
    /// Builds the main function tree with the same shape as the main control tree: one root
    /// function, then the root-button and output-type sub-groups.
    /// </summary>
    void BuildMainFunctionGroups()
    {
      // Note that the Link Mode function group is going to use a logic function since the value is
      // calculated entirely within Overview rather than being controlled by Overview
      var mainFunctionGroup = new FunctionGroup(TopLevelFunctionGroupId);
      // Addressed explicitly under the Global regularity at bank 0, index 0, the same values as
      // the specifier of this tree.
      mainFunctionGroup.AddFunction("PathLink.Mode", AssignerRegularity.Global, 0, 0, Logic);

      var overviewRootButtonsGroup = new FunctionGroup(
          s_functionGroupSpecifier.ToFunctionGroupId("OverviewRootButtons"));
      mainFunctionGroup.AddFunctionGroup(overviewRootButtonsGroup);
      // All root-button and output-type functions are addressed under the Master regularity at
      // bank 0, index 0 on the Logic page, even though their group IDs come from the Global
      // specifier.
      overviewRootButtonsGroup.AddFunction("SelectOverviewInputView", AssignerRegularity.Master, 0, 0, Logic);
      overviewRootButtonsGroup.AddFunction("SelectOverviewOutputView", AssignerRegularity.Master, 0, 0, Logic);
      overviewRootButtonsGroup.AddFunction("SelectOverviewTileView", AssignerRegularity.Master, 0, 0, Logic);
      overviewRootButtonsGroup.AddFunction("PagingOverviewInputs", AssignerRegularity.Master, 0, 0, Logic);
      overviewRootButtonsGroup.AddFunction("PagingOverviewInputs.Min", AssignerRegularity.Master, 0, 0, Logic);
      overviewRootButtonsGroup.AddFunction("PagingOverviewInputs.Max", AssignerRegularity.Master, 0, 0, Logic);
      overviewRootButtonsGroup.AddFunction("PagingOverviewOutputs", AssignerRegularity.Master, 0, 0, Logic);
      overviewRootButtonsGroup.AddFunction("PagingOverviewOutputs.Min", AssignerRegularity.Master, 0, 0, Logic);
      overviewRootButtonsGroup.AddFunction("PagingOverviewOutputs.Max", AssignerRegularity.Master, 0, 0, Logic);
      overviewRootButtonsGroup.AddFunction("PagingOverviewTiles", AssignerRegularity.Master, 0, 0, Logic);
      overviewRootButtonsGroup.AddFunction("PagingOverviewTiles.Min", AssignerRegularity.Master, 0, 0, Logic);
      overviewRootButtonsGroup.AddFunction("PagingOverviewTiles.Max", AssignerRegularity.Master, 0, 0, Logic);

      var outputTypeBtnGrp = new FunctionGroup(
          s_functionGroupSpecifier.ToFunctionGroupId("OverviewZoomOutputTypeButtons"));
      mainFunctionGroup.AddFunctionGroup(outputTypeBtnGrp);

      outputTypeBtnGrp.AddFunction("DisplayOutputAll", AssignerRegularity.Master, 0, 0, Logic);
      outputTypeBtnGrp.AddFunction("DisplayOutputPerAux", AssignerRegularity.Master, 0, 0, Logic);
      outputTypeBtnGrp.AddFunction("DisplayOutputPerMaster", AssignerRegularity.Master, 0, 0, Logic);
      outputTypeBtnGrp.AddFunction("DisplayOutputPerMixMinus", AssignerRegularity.Master, 0, 0, Logic);
      outputTypeBtnGrp.AddFunction("DisplayOutputPerStem", AssignerRegularity.Master, 0, 0, Logic);
      outputTypeBtnGrp.AddFunction("DisplayOutputPerTrackBus", AssignerRegularity.Master, 0, 0, Logic);
      outputTypeBtnGrp.AddFunction("DisplayOutputPerVca", AssignerRegularity.Master, 0, 0, Logic);
    }

    /// <summary>
    /// Builds one blank function tree, then one strip function tree per layerable path regularity
    /// specifier. Strip trees are keyed by path regularity rather than by overview bank, and each
    /// panel is padded with NoFunctionId when a feature is absent so its slot count is the same for
    /// all regularities.
    /// </summary>
    void BuildStripFunctionGroups()
    {
      {
        // These function groups are blanked because Overview has fewer strips than Assigner
        var blanketFunctions = new FunctionGroup("BlankOverviewFunctions", AssignerRegularity.Virtual, 0, 0);
        // Six empty direct slots, then empty sub-groups of 9, 8, 3 and 6 slots: the same counts
        // and order as a strip tree's direct entries and its fader, dynamics, lower and meter
        // panels.
        for (int x = 0; x < 6; x++)
        {
          blanketFunctions.AddFunction(NoFunctionId);
        }
        blanketFunctions.AddFunctionGroup(GetNoFunctionGroup(9));
        blanketFunctions.AddFunctionGroup(GetNoFunctionGroup(8));
        blanketFunctions.AddFunctionGroup(GetNoFunctionGroup(3));
        blanketFunctions.AddFunctionGroup(GetNoFunctionGroup(6));

        // With meterEnabled and isDawPath both false the helper takes its last branch, giving six
        // NoFunctionId slots under the MeterDisplayArray regularity; its offline IO check is never
        // reached.
        MakeMetersDisplayFunctionGroup(new FunctionGroupId("BlankMetersDisplayFunction",
            AssignerRegularity.MeterDisplayArray, 0, 0), meterEnabled: false, isDawPath: false);
      }

      // SelectMany flattens the specifiers of every layerable path regularity into one sequence,
      // which is what System.Linq is imported for; each specifier gets its own tree, all named
      // OverviewFunctions.
      foreach (var functionGroupSpecifier in PathRegularityConfig.AllLayerablePathRegularities
          .SelectMany(curRegularity => GetFunctionGroupSpecifiers(curRegularity)))
      {
        var stripFunctionGroup =
            new FunctionGroup(functionGroupSpecifier.ToFunctionGroupId("OverviewFunctions"));

        // The regularity decides every optional slot below; each check adds either the feature's
        // function or NoFunctionId, so the entry count never changes.
        var regularity = functionGroupSpecifier.Regularity;

        // Added for every regularity on the Logic page as the first of the six direct slots; the
        // next five depend on the regularity.
        stripFunctionGroup.AddFunction("IsMasterSelectedPath", logicPage: Logic);

        if (PathRegularityConfig.HasAutoMix(regularity))
        {
          stripFunctionGroup.AddFunction("AutoMixMemberIn", logicPage: LocalPage);
        }
        else
        {
          stripFunctionGroup.AddFunction(NoFunctionId);
        }

        if (PathRegularityConfig.ControlledByAfv(regularity))
        {
          stripFunctionGroup.AddFunction("AFVFader", logicPage: LocalPage);
        }
        else
        {
          stripFunctionGroup.AddFunction(NoFunctionId);
        }

        if (PathRegularityConfig.ControlledByProductionAutomation(regularity))
        {
          stripFunctionGroup.AddFunction("ProductionAutoFader", logicPage: LocalPage);
        }
        else
        {
          stripFunctionGroup.AddFunction(NoFunctionId);
        }

        if (PathRegularityConfig.IsAudioPath(regularity))
        {
          stripFunctionGroup.AddFunction("DSPDeallocated", logicPage: LocalPage);
        }
        else
        {
          stripFunctionGroup.AddFunction(NoFunctionId);
        }

        if (PathRegularityConfig.HasPathLiveIndicator(regularity))
        {
          stripFunctionGroup.AddFunction("PathIsLive", logicPage: LocalPage);
        }
        else
        {
          stripFunctionGroup.AddFunction(NoFunctionId);
        }

        var faderPanelFunctionGroup =
            new FunctionGroup(functionGroupSpecifier.ToFunctionGroupId($"StripFunctions.FaderPanel"));
        stripFunctionGroup.AddFunctionGroup(faderPanelFunctionGroup);

        faderPanelFunctionGroup.AddFunction("FaderGain", logicPage: LocalPage);

        // The single Afl slot is chosen in priority order: AFL/PFL with solo-in-place gives the
        // Logic-page CombinedAFLSIP, AFL/PFL alone gives AFL, solo alone gives Solo, otherwise a
        // blank. A regularity with both AFL/PFL and solo therefore never gets Solo here.
        if (PathRegularityConfig.HasAflPfl(regularity))
        {
          if (PathRegularityConfig.HasSoloInPlace(regularity))
          {
            faderPanelFunctionGroup.AddFunction("CombinedAFLSIP", logicPage: Logic);
          }
          else
          {
            faderPanelFunctionGroup.AddFunction("AFL", logicPage: LocalPage);
          }
        }
        else if (PathRegularityConfig.HasSolo(regularity))
        {
          faderPanelFunctionGroup.AddFunction("Solo", logicPage: LocalPage);
        }
        else
        {
          faderPanelFunctionGroup.AddFunction(NoFunctionId);
        }

        if (PathRegularityConfig.HasQuery(regularity))
        {
          faderPanelFunctionGroup.AddFunction("Query", logicPage: Logic);
        }
        else
        {
          faderPanelFunctionGroup.AddFunction(NoFunctionId);
        }

        faderPanelFunctionGroup.AddFunction("FaderMute", logicPage: LocalPage);

        // PFL uses the same HasAflPfl check as the Afl slot, so a solo-only regularity gets Solo
        // in the Afl slot but a blank PFL slot.
        if (PathRegularityConfig.HasAflPfl(regularity))
        {
          faderPanelFunctionGroup.AddFunction("PFL", logicPage: LocalPage);
        }
        else
        {
          faderPanelFunctionGroup.AddFunction(NoFunctionId);
        }

        // Four slots in both branches, keeping the panel at nine. The second slot stays blank even
        // with automation, and AutomationEnable is given the Global regularity at bank 0, index 0
        // explicitly, unlike the other strip functions.
        if (PathRegularityConfig.HasDynamicAutomation(regularity))
        {
          faderPanelFunctionGroup.AddFunction("PathSnapshotProtect", logicPage: LocalPage);
          faderPanelFunctionGroup.AddFunction(NoFunctionId);
          faderPanelFunctionGroup.AddFunction("AutomationInWrite", logicPage: LocalPage);
          faderPanelFunctionGroup.AddFunction("AutomationEnable", AssignerRegularity.Global, 0, 0, LocalPage);
        }
        else
        {
          faderPanelFunctionGroup.AddFunction(NoFunctionId);
          faderPanelFunctionGroup.AddFunction(NoFunctionId);
          faderPanelFunctionGroup.AddFunction(NoFunctionId);
          faderPanelFunctionGroup.AddFunction(NoFunctionId);
        }

        var dynamicsPanelFunctionGroup = new FunctionGroup(functionGroupSpecifier.ToFunctionGroupId("StripFunctions.DynamicsPanel"));
        stripFunctionGroup.AddFunctionGroup(dynamicsPanelFunctionGroup);
        // Eight dynamics functions or eight blanks; they follow the dynamics controls by position,
        // so the ordering note on the control side applies here as well.
        if (PathRegularityConfig.HasDynamics(regularity))
        {
          dynamicsPanelFunctionGroup
              .AddFunction("Dynamics1CompDeEsserGainMeter", logicPage: LocalPage)
              .AddFunction("Dynamics2CompDeEsserGainMeter", logicPage: LocalPage)
              .AddFunction("Dynamics1GateStatusMeter", logicPage: LocalPage)
              .AddFunction("Dynamics2GateStatusMeter", logicPage: LocalPage)
              .AddFunction("Dynamics1GateIn", logicPage: LocalPage)
              .AddFunction("Dynamics2GateIn", logicPage: LocalPage)
              .AddFunction("Dynamics1DeEsserMode", logicPage: LocalPage)
              .AddFunction("Dynamics2DeEsserMode", logicPage: LocalPage);
        }
        else
        {
          dynamicsPanelFunctionGroup
              .AddFunction(NoFunctionId)
              .AddFunction(NoFunctionId)
              .AddFunction(NoFunctionId)
              .AddFunction(NoFunctionId)
              .AddFunction(NoFunctionId)
              .AddFunction(NoFunctionId)
              .AddFunction(NoFunctionId)
              .AddFunction(NoFunctionId);
        }

        var lowerPanelFunctionGroup = new FunctionGroup(functionGroupSpecifier.ToFunctionGroupId("StripFunctions.LowerPanel"));
        stripFunctionGroup.AddFunctionGroup(lowerPanelFunctionGroup);
        // Only the insert slot is optional; label and colour are added for every regularity,
        // giving three slots either way.
        if (PathRegularityConfig.HasSingleInsert(regularity))
        {
          lowerPanelFunctionGroup.AddFunction("InsertInA", logicPage: LocalPage);
        }
        else
        {
          lowerPanelFunctionGroup.AddFunction(NoFunctionId);
        }
        lowerPanelFunctionGroup.AddFunction("PathLabel", logicPage: LocalPage);
        lowerPanelFunctionGroup.AddFunction("PathColourLed", logicPage: LocalPage);

        // IsAudioPath enables the meter and HasDawControlFunctions selects the DAW layout; because
        // the helper checks the DAW flag first, a DAW path gets Meter plus five blanks even if it
        // is also an audio path with offline IO options.
        var meterDisplayFunctionGroup = MakeMetersDisplayFunctionGroup(
            functionGroupSpecifier.ToFunctionGroupId("StripFunctions.MeterPanel"),
            PathRegularityConfig.IsAudioPath(functionGroupSpecifier.Regularity),
            PathRegularityConfig.HasDawControlFunctions(functionGroupSpecifier.Regularity));
        stripFunctionGroup.AddFunctionGroup(meterDisplayFunctionGroup);
      }
    }

    /// <summary>
    /// Builds one SelectSwitch function group per bank and overview-strip specifier, using the same
    /// bank names and specifier request as BuildGlobalStripControlGroups.
    /// </summary>
    void BuildGlobalStripFunctionGroups()
    {
      for (int bankIndex = 1; bankIndex <= NumBanks; bankIndex++)
      {
        var bankNameStem = "OverviewBank" + bankIndex.ToString("D2");

        foreach (var functionGroupSpecifier in GetFunctionGroupSpecifiers(
                      AssignerRegularity.OverviewStrip, bank: 1, NumBanks, index: 0, null))
        {
          // The group name carries .GlobalStripFunctions but the function name does not: for bank
          // 3 the group is OverviewBank03.GlobalStripFunctions and the function
          // OverviewBank03.SelectSwitch, placed at the Master location rather than Logic or
          // LocalPage.
          var functionGroup =  new FunctionGroup(functionGroupSpecifier.ToFunctionGroupId(
                  $"{bankNameStem}.GlobalStripFunctions"));
         
          functionGroup.AddFunction($"{bankNameStem}.SelectSwitch", logicPage: AssignerFunctionLocation.Master);
        }
      }
    }
    
    /// <summary>
    /// Returns a six-slot meter group for any input, matching the six meter controls. The DAW flag
    /// wins over meterEnabled; an enabled non-DAW path gets Meter plus either five source-select,
    /// record-return and routed-offline functions or five blanks; a disabled path gets six blanks.
    /// </summary>
    FunctionGroup MakeMetersDisplayFunctionGroup(FunctionGroupId functionGroupId, bool meterEnabled, bool isDawPath)
    {
      var meterDisplayFunctionGroup = new FunctionGroup(functionGroupId);

      if (isDawPath)
      {
        meterDisplayFunctionGroup.AddFunction("Meter", logicPage: LocalPage);
        meterDisplayFunctionGroup.AddFunction(NoFunctionId);
        meterDisplayFunctionGroup.AddFunction(NoFunctionId);
        meterDisplayFunctionGroup.AddFunction(NoFunctionId);
        meterDisplayFunctionGroup.AddFunction(NoFunctionId);
        meterDisplayFunctionGroup.AddFunction(NoFunctionId);
      }
      else if (meterEnabled)
      {
        meterDisplayFunctionGroup.AddFunction("Meter", logicPage: LocalPage);
        // The offline IO check reads the regularity carried by the ID passed in, so the result
        // depends on that ID rather than on any other argument.
        if (PathRegularityConfig.HasOfflineIoIndicationOption(functionGroupId.Regularity))
        {
          meterDisplayFunctionGroup
                  .AddFunction("SourceABSelect", logicPage: LocalPage)
                  .AddFunction("RecordReturnActive", logicPage: LocalPage)
                  .AddFunction("Input A Routed Offline Status", logicPage: AssignerFunctionLocation.LocalPage)
                  .AddFunction("Input B Routed Offline Status", logicPage: AssignerFunctionLocation.LocalPage)
                  .AddFunction("Record Return Routed Offline Status", logicPage: AssignerFunctionLocation.LocalPage);
        }
        else
        {
          meterDisplayFunctionGroup
              .AddFunction(NoFunctionId)
              .AddFunction(NoFunctionId)
              .AddFunction(NoFunctionId)
              .AddFunction(NoFunctionId)
              .AddFunction(NoFunctionId);
        }
      }
      else
      {
        meterDisplayFunctionGroup.AddFunction(NoFunctionId);
        meterDisplayFunctionGroup.AddFunction(NoFunctionId);
        meterDisplayFunctionGroup.AddFunction(NoFunctionId);
        meterDisplayFunctionGroup.AddFunction(NoFunctionId);
        meterDisplayFunctionGroup.AddFunction(NoFunctionId);
        meterDisplayFunctionGroup.AddFunction(NoFunctionId);
      }

      return meterDisplayFunctionGroup;
    }
  }
}
