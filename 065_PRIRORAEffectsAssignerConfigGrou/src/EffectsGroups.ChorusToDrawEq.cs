/*
 * Builds the assigner function groups and control groups for the stereo chorus, vocal chorus,
 * de-esser, de-noiser and draw EQ effect racks. Each Create...Functions method makes an
 * EffectFunctionGroup from an id derived from the specifier, a rack type and a visibility key,
 * then chains AddFunction calls onto it. Each Create...Controls method makes a ControlGroup whose
 * id comes from GetControlGroupId(groupName, 0) and whose location is the one given, then adds
 * control names formed from the prefix. Where a rack has both builders here, the control list has
 * the same length and order as the function list, so each value control sits beside its Select
 * control just as each value function sits beside its selection function. A static helper forms
 * dynamic EQ page names.
 */
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;

namespace PRIRORA.Effects.AssignerConfig.GroupBuilders
{
  public partial class EffectsGroups : GroupBuilder
  {
    /// <summary>
    /// Produces twelve functions: four continuous parameters, each followed by its selection
    /// function, then four voice-count buttons.
    /// </summary>
    private FunctionGroup CreateChorusStereoFunctions(FunctionGroupSpecifier specifier)
    {
      EffectFunctionGroup group;

          // The rack type given here is also passed to every selection function below, so a change
          // to one should be made to the others as well.
          group = new EffectFunctionGroup(specifier.ToFunctionGroupId("FxChorusStereoFunctions"), EffectsRackType.StereoChorus, "ChorusStereo.Visible");
          // Each continuous parameter has regular 0 and is directly followed by a selection
          // function for the same parameter and item 0. The voice-count buttons take no
          // regular.
          group
            .AddFunction("ChorusStereoMix", AssignerRegularity.LimitedAssignable, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.StereoChorus, "ChorusStereoMix", 0))
            .AddFunction("ChorusStereoModRate", AssignerRegularity.LimitedAssignable, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.StereoChorus, "ChorusStereoModRate", 0))
            .AddFunction("ChorusStereoModDepth", AssignerRegularity.LimitedAssignable, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.StereoChorus, "ChorusStereoModDepth", 0))
            .AddFunction("ChorusStereoWidth", AssignerRegularity.LimitedAssignable, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.StereoChorus, "ChorusStereoWidth", 0))
            .AddFunction("ChorusStereoVoicesTwo", AssignerRegularity.LimitedAssignable)
            .AddFunction("ChorusStereoVoicesFour", AssignerRegularity.LimitedAssignable)
            .AddFunction("ChorusStereoVoicesSix", AssignerRegularity.LimitedAssignable)
            .AddFunction("ChorusStereoVoicesEight", AssignerRegularity.LimitedAssignable);
      // The group is returned as the base FunctionGroup type, so callers do not see that it is an
      // EffectFunctionGroup.
      return group;
    }
    /// <summary>
    /// Produces twelve controls in the same order as CreateChorusStereoFunctions. With
    /// controlPrefix "P", the list starts "P.Mix", "P.SelectMix", "P.ModRate". The control group
    /// index passed to GetControlGroupId is always 0.
    /// </summary>
    private ControlGroup CreateChorusStereoControls(string groupName, string controlPrefix, AssignerControlLocation location)
    {
      // AddControl returns a ControlGroup, which is what lets the whole chain be returned directly
      // without a local variable.
      return new ControlGroup(GetControlGroupId(groupName, 0), location)
        .AddControl(controlPrefix + ".Mix")
        .AddControl(controlPrefix + ".SelectMix")
        .AddControl(controlPrefix + ".ModRate")
        .AddControl(controlPrefix + ".SelectModRate")
        .AddControl(controlPrefix + ".ModDepth")
        .AddControl(controlPrefix + ".SelectModDepth")
        .AddControl(controlPrefix + ".Width")
        .AddControl(controlPrefix + ".SelectWidth")
        .AddControl(controlPrefix + ".VoicesTwo")
        .AddControl(controlPrefix + ".VoicesFour")
        .AddControl(controlPrefix + ".VoicesSix")
        .AddControl(controlPrefix + ".VoicesEight");
    }

    /// <summary>
    /// Mirrors the stereo chorus builder, but uses the VocalChorus rack type and names prefixed
    /// with ChorusVocal. No vocal chorus control builder appears alongside it here.
    /// </summary>
    private FunctionGroup CreateChorusVocalFunctions(FunctionGroupSpecifier specifier)
    {
      EffectFunctionGroup group;

          group = new EffectFunctionGroup(specifier.ToFunctionGroupId("FxChorusVocalFunctions"), EffectsRackType.VocalChorus, "ChorusVocal.Visible");
          // Has the same layout as the stereo chorus group. Mix, ModRate, ModDepth and Width take
          // regular 0 and are each followed by a selection function for item 0, while the four
          // voice buttons take no regular.
          group
            .AddFunction("ChorusVocalMix", AssignerRegularity.LimitedAssignable, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.VocalChorus, "ChorusVocalMix", 0))
            .AddFunction("ChorusVocalModRate", AssignerRegularity.LimitedAssignable, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.VocalChorus, "ChorusVocalModRate", 0))
            .AddFunction("ChorusVocalModDepth", AssignerRegularity.LimitedAssignable, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.VocalChorus, "ChorusVocalModDepth", 0))
            .AddFunction("ChorusVocalWidth", AssignerRegularity.LimitedAssignable, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.VocalChorus, "ChorusVocalWidth", 0))
            .AddFunction("ChorusVocalVoicesTwo", AssignerRegularity.LimitedAssignable)
            .AddFunction("ChorusVocalVoicesFour", AssignerRegularity.LimitedAssignable)
            .AddFunction("ChorusVocalVoicesSix", AssignerRegularity.LimitedAssignable)
            .AddFunction("ChorusVocalVoicesEight", AssignerRegularity.LimitedAssignable);
      return group;
    }
    /// <summary>
    /// Produces thirteen controls, the same count and order as CreateDeEsserFunctions. The names
    /// differ between the two lists: Broad and Split sit where the compressor mode functions are,
    /// HP and BP where the filter types are, SideChainSoloButton where the sidechain listen
    /// function is, and AttenuationMeter where DeEsserMeter is. Any edit should therefore keep both
    /// lists in step by position.
    /// </summary>
    private ControlGroup CreateDeEsserControls(string groupName, string controlPrefix, AssignerControlLocation location)
    {
      return new ControlGroup(GetControlGroupId(groupName, 0), location)
        .AddControl(controlPrefix + ".Broad")
        .AddControl(controlPrefix + ".Split")
        .AddControl(controlPrefix + ".Threshold")
        .AddControl(controlPrefix + ".SelectThreshold")
        .AddControl(controlPrefix + ".Ratio")
        .AddControl(controlPrefix + ".SelectRatio")
        .AddControl(controlPrefix + ".HP")
        .AddControl(controlPrefix + ".BP")
        .AddControl(controlPrefix + ".SideChainSoloButton")
        .AddControl(controlPrefix + ".Freq")
        .AddControl(controlPrefix + ".SelectFreq")
        .AddControl(controlPrefix + ".AttenuationMeter")
        .AddControl(controlPrefix + ".UseExternalKeyButton");
    }

    /// <summary>
    /// Produces thirteen functions, in which the value and selection pairs for threshold, ratio and
    /// filter frequency are interleaved with the buttons.
    /// </summary>
    private FunctionGroup CreateDeEsserFunctions(FunctionGroupSpecifier specifier)
    {
      EffectFunctionGroup group;

          group = new EffectFunctionGroup(specifier.ToFunctionGroupId("FxDeEsserFunctions"), EffectsRackType.DeEsser,
                                          "DeEsser.Visible");
          // Only threshold, ratio and filter frequency take regular 0, and each of those has a
          // selection function. The mode, filter-type, listen, meter and key functions have no
          // regular.
          group
            .AddFunction("DeEsserCompModeBroadBand", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeEsserCompModeBandSplit", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeEsserThresh", AssignerRegularity.LimitedAssignable, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DeEsser, "DeEsserThresh", 0))
            .AddFunction("DeEsserRatio", AssignerRegularity.LimitedAssignable, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DeEsser, "DeEsserRatio", 0))
            .AddFunction("DeEsserFilterTypeHighPass", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeEsserFilterTypeBandPass", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeEsserMomentaryScListen", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeEsserFiltFreq", AssignerRegularity.LimitedAssignable, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DeEsser, "DeEsserFiltFreq", 0))
            .AddFunction("DeEsserMeter", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeEsserUseExternalKey", AssignerRegularity.LimitedAssignable);
      return group;
    }
    /// <summary>
    /// Produces twenty-four controls: the threshold pair, six gain pairs, six range buttons, then
    /// attack and release buttons. This matches the count and order of CreateDeNoiserFunctions.
    /// </summary>
    private ControlGroup CreateDeNoiserControls(string groupName, string controlPrefix, AssignerControlLocation location)
    {
      // The later statements call AddControl on this variable without reassigning it, so they rely
      // on AddControl adding to this same object.
      var controlGroup = new ControlGroup(GetControlGroupId(groupName, 0), location)
        .AddControl(controlPrefix + ".Threshold")
        .AddControl(controlPrefix + ".SelectThreshold");

      // Builds the names with one-based suffixes. When i is 3, it adds ".Gain3" and then
      // ".SelectGain3", so each gain is directly followed by its Select control.
      for (int i = 1; i <= 6; i++)
      {
        controlGroup
        .AddControl(controlPrefix + ".Gain" + i)
        .AddControl(controlPrefix + ".SelectGain" + i);
      }

      // The attack pair comes before the release pair, fast before slow, which is the order the
      // de-noiser functions use.
      controlGroup
        .AddControl(controlPrefix + ".RangeLow")
        .AddControl(controlPrefix + ".RangeLowMid")
        .AddControl(controlPrefix + ".RangeMid")
        .AddControl(controlPrefix + ".RangeMidHigh")
        .AddControl(controlPrefix + ".RangeHigh")
        .AddControl(controlPrefix + ".RangeFull")
        .AddControl(controlPrefix + ".FastAttack")
        .AddControl(controlPrefix + ".SlowAttack")
        .AddControl(controlPrefix + ".FastRelease")
        .AddControl(controlPrefix + ".SlowRelease");

      return controlGroup;
    }
    /// <summary>
    /// Produces twenty-four functions: the threshold and its selection function, twelve gain
    /// entries from the loop, and ten buttons with no regular.
    /// </summary>
    private FunctionGroup CreateDeNoiserFunctions(FunctionGroupSpecifier specifier)
    {
      EffectFunctionGroup group;

          // Every selection function in this method is built with the DeNoiser rack type, which is
          // the same one given to the group here.
          group = new EffectFunctionGroup(specifier.ToFunctionGroupId("FxDeNoiserFunctions"), EffectsRackType.DeNoiser,
                                          "DeNoiser.Visible");
          // The threshold pair is added first so that it lines up with Threshold and
          // SelectThreshold at the head of the de-noiser control list.
          group
            .AddFunction("DeNoiserThreshold", AssignerRegularity.LimitedAssignable, regular: 0)
            .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DeNoiser, "DeNoiserThreshold", 0));
            // Six gain bands, matching the Gain1..Gain6 controls built in CreateDeNoiserControls.
            // Each gain adds a value function and its selection function, both at regular 0, and both
            // carry the same channel number.
            for (int  i = 1; i <= 6; i++)
            {
                // Functions use zero-based indexes while the matching controls use one-based
                // suffixes. For example, control Gain3 lines up with the function at index 2.
                // Changing the loop bounds without keeping this offset would misalign them.
                int channel = i - 1;
                // All six gains share the name "DeNoiserGain" and differ only by index. The
                // channel passed to the selection function must equal this index.
                group.AddFunction("DeNoiserGain", AssignerRegularity.LimitedAssignable, regular: 0, index: channel)
                .AddFunction(EffectsParamsGroups.MakeSimpleParamSelectionFunction(specifier, EffectsRackType.DeNoiser,
                                                                              "DeNoiserGain", channel));
            }
            
            // These ten buttons take no regular. Their order, from RangeLow through ReleaseSlow,
            // matches the last ten de-noiser controls.
            group.AddFunction("DeNoiserRangeLow", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeNoiserRangeLowMid", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeNoiserRangeMid", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeNoiserRangeMidHigh", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeNoiserRangeHigh", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeNoiserRangeFull", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeNoiserAttackFast", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeNoiserAttackSlow", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeNoiserReleaseFast", AssignerRegularity.LimitedAssignable)
            .AddFunction("DeNoiserReleaseSlow", AssignerRegularity.LimitedAssignable);
      return group;
    }
    /// <summary>
    /// Returns a control group that has an id and a location but no controls. It has zero entries,
    /// just like the draw EQ function group.
    /// </summary>
    private ControlGroup CreateDrawEqControls(string groupName, string controlPrefix, AssignerControlLocation location)
    {
      return new ControlGroup(GetControlGroupId(groupName, 0), location);
    }

    /// <summary>
    /// Creates the draw EQ function group with its rack type and visibility key, but adds no
    /// functions to it.
    /// </summary>
    private FunctionGroup CreateDrawEqFunctions(FunctionGroupSpecifier specifier)
    {
      var group = new EffectFunctionGroup(specifier.ToFunctionGroupId("FxDrawEQFunctions"), EffectsRackType.DrawEq,
                             "DrawEQ.Visible");

      return group;
    }

    /// <summary>
    /// Joins "Band" with the number and does no range check. For example, 4 gives "Band4", 0 gives
    /// "Band0" and -1 gives "Band-1". Because the method is public and static, it can be called
    /// without an EffectsGroups instance.
    /// </summary>
    public static string GetDynamicEqPageName(int bandNum)
    {
      return "Band" + bandNum;
    }
  }
}
