/*
 * Builds the view-model tree for a monitor control section: LED switches, level controls,
 * numeric-entry displays, preset store/recall controls and three banks of 24 external-source
 * selectors with their label displays. The constructor creates every child, registers it with the
 * container through AddChildren and wires change handlers. Those handlers keep two derived source
 * legends and two formatted preset strings current by raising property-changed notifications. Load
 * must run after construction: it calls base.Load and then binds every child to a string
 * identifier inside one AssignerScope.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
  /// <summary>
  /// A container view model whose child controls are all created in the constructor and only bound
  /// to identifiers when Load runs.
  /// </summary>
  public class MainMonitorViewModel : ContainerViewModel
  {
    /// <summary>
    /// Size of each per-source bank: the three selector arrays, the two label arrays, and the loop
    /// count in Load.
    /// </summary>
    private const int NumberOfMonitorSources = 24;

    private readonly LedSwitchAssignerControlViewModel dualMode;
    private readonly LabelDisplayViewModel selectedMonitorSection;
    private readonly LedSwitchAssignerControlViewModel mainMon1;
    private readonly LedSwitchAssignerControlViewModel mainMon2;
    private readonly LedSwitchAssignerControlViewModel altMon1;
    private readonly LedSwitchAssignerControlViewModel altMon2;
    private readonly SelectableRealAssignerControlData outputMain;
    private readonly SelectableRealAssignerControlData outputAlt;
    private readonly SelectableRealAssignerControlData outputPfl;
    private readonly SelectableRealAssignerControlData dim;
    private readonly SelectableRealAssignerControlData inputAfl;
    private readonly SelectableRealAssignerControlData inputPfl;
    private readonly ValueDisplayStringViewModel outMainNumericalEntry;
    private readonly ValueDisplayStringViewModel outAltNumericalEntry;
    private readonly ValueDisplayStringViewModel outPflNumericalEntry;
    private readonly ValueDisplayStringViewModel dimNumericalEntry;
    private readonly ValueDisplayStringViewModel inputPflNumericalEntry;
    private readonly ValueDisplayStringViewModel inputAflNumericalEntry;
    private readonly LedSwitchAssignerControlViewModel cutState;
    private readonly LedSwitchAssignerControlViewModel dimState;
    private readonly LedSwitchAssignerControlViewModel lrReverseState;
    private readonly LedSwitchAssignerControlViewModel leftInvertState;
    private readonly LedSwitchAssignerControlViewModel pflToMainState;
    private readonly LedSwitchAssignerControlViewModel altMonitorState;
    private readonly LedSwitchAssignerControlViewModel monoState;
    private readonly LedSwitchAssignerControlViewModel stereoState;
    private readonly LedSwitchAssignerControlViewModel ext1SumEnable;
    /// <summary>
    /// Bank of 24 switches for the external 1 sum selection, driven by
    /// selectSumSourceExt1MultiSwitch and labelled by sourceExt1SumLabeller.
    /// </summary>
    private readonly LedSwitchAssignerControlViewModel[] selectSumSourceExt1;
    private readonly MultiSwitchViewModel selectSumSourceExt1MultiSwitch;
    private readonly LedSwitchAssignerControlViewModel selectSourceExt1OnOff;
    /// <summary>
    /// Bank of 24 switches for the plain external 1 selection; SelectSourceExt1NumberLegend indexes
    /// it by source number minus one.
    /// </summary>
    private readonly LedSwitchAssignerControlViewModel[] selectSourceExt1;
    private readonly MultiSwitchViewModel selectSourceExt1MultiSwitch;
    private readonly RealAssignerControlViewModel selectSourceExt1Number;
    private readonly LedSwitchAssignerControlViewModel selectSourceExt2OnOff;
    /// <summary>
    /// Bank of 24 switches for external 2; SelectSourceExt2NumberLegend indexes it the same way.
    /// </summary>
    private readonly LedSwitchAssignerControlViewModel[] selectSourceExt2;
    private readonly MultiSwitchViewModel selectSourceExt2MultiSwitch;
    private readonly RealAssignerControlViewModel selectSourceExt2Number;
    private readonly LedSwitchAssignerControlViewModel storeMainMonitorPreset;
    private readonly LedSwitchAssignerControlViewModel recallMainMonitorPreset;
    private readonly ValueDisplayStringViewModel displayMainMonitorPreset;
    /// <summary>
    /// Backing fields for the formatted preset strings; only the InputTextChanged handlers assign
    /// them and raise notifications.
    /// </summary>
    private string mainMonitorPresetStringValue;
    private string altTrimMonitorPresetStringValue;
    private readonly LedSwitchAssignerControlViewModel storeAltTrimMonitorPreset;
    private readonly LedSwitchAssignerControlViewModel recallAltTrimMonitorPreset;
    private readonly ValueDisplayStringViewModel displayAltTrimMonitorPreset;

    /// <summary>
    /// Both arrays hold 24 label displays; sourceExt1Labels is shared by both external 1 labellers.
    /// </summary>
    private readonly ValueDisplayStringViewModel[] sourceExt1Labels;
    private readonly ValueDisplayStringViewModel[] sourceExt2Labels;

    private readonly ExternalMonitorSelectionAndLabellingViewModel sourceExt1Labeller;
    private readonly ExternalMonitorSelectionAndLabellingViewModel sourceExt1SumLabeller;
    private readonly ExternalMonitorSelectionAndLabellingViewModel sourceExt2Labeller;

    public MainMonitorViewModel()
    {
      // Each assignment expression yields the new instance, so a single call both fills the
      // readonly field and registers the child.
      AddChildren(
        dualMode = new LedSwitchAssignerControlViewModel(),
        selectedMonitorSection = new LabelDisplayViewModel(),
        mainMon1 = new LedSwitchAssignerControlViewModel(),
        mainMon2 = new LedSwitchAssignerControlViewModel(),
        altMon1 = new LedSwitchAssignerControlViewModel(),
        altMon2 = new LedSwitchAssignerControlViewModel(),
        outputMain = new SelectableRealAssignerControlData(),
        outputAlt = new SelectableRealAssignerControlData(),
        outputPfl = new SelectableRealAssignerControlData(),
        dim = new SelectableRealAssignerControlData(),
        inputPfl = new SelectableRealAssignerControlData(),
        inputAfl = new SelectableRealAssignerControlData(),
        cutState = new LedSwitchAssignerControlViewModel(),
        dimState = new LedSwitchAssignerControlViewModel(),
        lrReverseState = new LedSwitchAssignerControlViewModel(),
        leftInvertState =  new LedSwitchAssignerControlViewModel(),
        pflToMainState = new LedSwitchAssignerControlViewModel(),
        altMonitorState = new LedSwitchAssignerControlViewModel(),
        monoState = new LedSwitchAssignerControlViewModel(),
        stereoState = new LedSwitchAssignerControlViewModel(),
        ext1SumEnable = new LedSwitchAssignerControlViewModel(),
        selectSourceExt1OnOff = new LedSwitchAssignerControlViewModel(),
        selectSourceExt2OnOff = new LedSwitchAssignerControlViewModel(),
        selectSourceExt1Number = new RealAssignerControlViewModel(),
        selectSourceExt2Number = new RealAssignerControlViewModel(),
        outMainNumericalEntry = new ValueDisplayStringViewModel(),
        outAltNumericalEntry = new ValueDisplayStringViewModel(),
        outPflNumericalEntry = new ValueDisplayStringViewModel(),
        dimNumericalEntry = new ValueDisplayStringViewModel(),
        inputPflNumericalEntry = new ValueDisplayStringViewModel(),
        inputAflNumericalEntry = new ValueDisplayStringViewModel(),
        storeMainMonitorPreset = new LedSwitchAssignerControlViewModel(),
        recallMainMonitorPreset = new LedSwitchAssignerControlViewModel(),
        displayMainMonitorPreset = new ValueDisplayStringViewModel(),
        storeAltTrimMonitorPreset = new LedSwitchAssignerControlViewModel(),
        recallAltTrimMonitorPreset = new LedSwitchAssignerControlViewModel(),
        displayAltTrimMonitorPreset = new ValueDisplayStringViewModel());

      // Range(1, 24) only fixes the count; the index is ignored, so each element is a new switch.
      // ToArray copies the references into a new array, so the exposed array and the list passed
      // to AddChildren and the multi-switch hold the same 24 objects.
      var externalInputs1 = Enumerable.Range(1, NumberOfMonitorSources)
        .Select(index => new LedSwitchAssignerControlViewModel()).ToList();
      selectSumSourceExt1 = externalInputs1.ToArray();
      AddChildren(externalInputs1);

      var externalInputs2 = Enumerable.Range(1, NumberOfMonitorSources)
        .Select(index => new LedSwitchAssignerControlViewModel()).ToList();
      selectSourceExt1 = externalInputs2.ToArray();
      AddChildren(externalInputs2);

      var overlayArtifactExternalInputs2 = Enumerable.Range(1, NumberOfMonitorSources)
        .Select(index => new LedSwitchAssignerControlViewModel()).ToList();
      selectSourceExt2 = overlayArtifactExternalInputs2.ToArray();
      AddChildren(overlayArtifactExternalInputs2);

      // Each multi-switch takes the same list as its matching exposed array: externalInputs1 goes
      // with the sum bank, externalInputs2 with external 1, overlayArtifactExternalInputs2 with
      // external 2.
      selectSumSourceExt1MultiSwitch = new MultiSwitchViewModel(externalInputs1);
      selectSourceExt1MultiSwitch = new MultiSwitchViewModel(externalInputs2);
      selectSourceExt2MultiSwitch = new MultiSwitchViewModel(overlayArtifactExternalInputs2);

      var textExternalInput1 = Enumerable.Range(1, NumberOfMonitorSources)
        .Select(index => new ValueDisplayStringViewModel()).ToList();
      sourceExt1Labels = textExternalInput1.ToArray();
      AddChildren(textExternalInput1);

      var textExternalInput2 = Enumerable.Range(1, NumberOfMonitorSources)
        .Select(index => new ValueDisplayStringViewModel()).ToList();
      sourceExt2Labels = textExternalInput2.ToArray();
      AddChildren(textExternalInput2);

      // The plain and sum labellers for external 1 get different switch lists but the same
      // textExternalInput1 labels, so both work on one set of 24 label view models. They differ in
      // the switch list and in the fourth argument, null versus "Sum".
      sourceExt1Labeller = new ExternalMonitorSelectionAndLabellingViewModel(externalInputs2, textExternalInput1,
        "External 1", null);

      sourceExt1SumLabeller = new ExternalMonitorSelectionAndLabellingViewModel(externalInputs1, textExternalInput1,
        "External 1", "Sum");

      sourceExt2Labeller = new ExternalMonitorSelectionAndLabellingViewModel(overlayArtifactExternalInputs2, textExternalInput2,
        "External 2", null);

      // Subscriptions come last because the properties read fields that the earlier assignments
      // have just set. The first two watch the inner Value object, so the legends refresh whenever
      // a source number changes.
      SelectSourceExt1Number.Value.PropertyChanged += OnSelectSourceExt1NumberChanged;
      SelectSourceExt2Number.Value.PropertyChanged += OnSelectSourceExt2NumberChanged;

      DisplayAltTrimMonitorPreset.InputTextChanged += OnAltTrimMonitorPresetTextChanged;
      DisplayMainMonitorPreset.InputTextChanged += OnMainMonitorPresetTextChanged;

      // The external 1 legend also depends on the sum flag, so toggling it must refresh that
      // legend too.
      Ext1SumEnable.BoolLedStateChanged += OnExt1SumEnableChanged;
    }

    public LedSwitchAssignerControlViewModel DualMode => dualMode;

    public LabelDisplayViewModel SelectedMonitorSection => selectedMonitorSection;

    public LedSwitchAssignerControlViewModel MainMon1 => mainMon1;

    public LedSwitchAssignerControlViewModel MainMon2 => mainMon2;

    public LedSwitchAssignerControlViewModel AltMon1 => altMon1;

    public LedSwitchAssignerControlViewModel AltMon2 => altMon2;

    public SelectableRealAssignerControlData OutputMain => outputMain;

    public SelectableRealAssignerControlData OutputAlt => outputAlt;

    public SelectableRealAssignerControlData OutputPfl => outputPfl;

    public SelectableRealAssignerControlData Dim => dim;

    public SelectableRealAssignerControlData InputAfl => inputAfl;

    public SelectableRealAssignerControlData InputPfl => inputPfl;

    public ValueDisplayStringViewModel OutMainNumericalEntry => outMainNumericalEntry;

    public ValueDisplayStringViewModel OutAltNumericalEntry => outAltNumericalEntry;

    public ValueDisplayStringViewModel OutPflNumericalEntry => outPflNumericalEntry;

    public ValueDisplayStringViewModel DimNumericalEntry => dimNumericalEntry;

    public ValueDisplayStringViewModel InputPflNumericalEntry => inputPflNumericalEntry;

    public ValueDisplayStringViewModel InputAflNumericalEntry => inputAflNumericalEntry;

    public LedSwitchAssignerControlViewModel CutState => cutState;

    public LedSwitchAssignerControlViewModel DimState => dimState;

    public LedSwitchAssignerControlViewModel LRReverseState => lrReverseState;

    public LedSwitchAssignerControlViewModel LeftInvertState => leftInvertState;

    public LedSwitchAssignerControlViewModel PFLToMainState => pflToMainState;

    public LedSwitchAssignerControlViewModel AltMonitorState => altMonitorState;

    public LedSwitchAssignerControlViewModel MonoState => monoState;

    public LedSwitchAssignerControlViewModel StereoState => stereoState;

    public LedSwitchAssignerControlViewModel Ext1SumEnable => ext1SumEnable;

    public LedSwitchAssignerControlViewModel[] SelectSumSourceExt1 => selectSumSourceExt1;

    public MultiSwitchViewModel SelectSumSourceExt1MultiSwitch => selectSumSourceExt1MultiSwitch;

    public LedSwitchAssignerControlViewModel SelectSourceExt1OnOff => selectSourceExt1OnOff;

    public LedSwitchAssignerControlViewModel[] SelectSourceExt1 => selectSourceExt1;

    public MultiSwitchViewModel SelectSourceExt1MultiSwitch => selectSourceExt1MultiSwitch;

    public RealAssignerControlViewModel SelectSourceExt1Number => selectSourceExt1Number;

    /// <summary>
    /// Derived text; the UI learns of changes only through the OnPropertyChanged calls in
    /// OnSelectSourceExt1NumberChanged and OnExt1SumEnableChanged.
    /// </summary>
    public string SelectSourceExt1NumberLegend
    {
      get
      {
        // The sum flag is checked first, so while it is on the legend reads "Ext 1: SUM" whatever
        // the source number is.
        if (Ext1SumEnable.BoolLedState)
        {
          return "Ext 1: SUM";
        }

        // The numeric value is cast to int, which truncates toward zero, so 3.7 becomes 3.
        var sourceNumber = (int)SelectSourceExt1Number.Value.Value;
        // Zero gives an empty legend instead of a lookup.
        if (sourceNumber == 0)
        {
          return "";
        }

        // Source numbers are 1-based and the array is 0-based, so a number must lie from 1 to 24;
        // for example, 3 reads SelectSourceExt1[2].FunctionLegend and produces "Ext 1: " followed
        // by that legend.
        return $"Ext 1: {SelectSourceExt1[sourceNumber - 1].FunctionLegend}";
      }
    }

    public LedSwitchAssignerControlViewModel SelectSourceExt2OnOff => selectSourceExt2OnOff;

    public LedSwitchAssignerControlViewModel[] SelectSourceExt2 => selectSourceExt2;

    public MultiSwitchViewModel SelectSourceExt2MultiSwitch => selectSourceExt2MultiSwitch;

    public RealAssignerControlViewModel SelectSourceExt2Number => selectSourceExt2Number;

    public LedSwitchAssignerControlViewModel StoreMainMonitorPreset => storeMainMonitorPreset;

    public LedSwitchAssignerControlViewModel RecallMainMonitorPreset => recallMainMonitorPreset;

    public ValueDisplayStringViewModel DisplayMainMonitorPreset => displayMainMonitorPreset;

    /// <summary>
    /// The setter does not raise a notification itself; OnMainMonitorPresetTextChanged raises one
    /// after assigning, so other writers must notify on their own.
    /// </summary>
    public string MainMonitorPresetStringValue
    {
      get => mainMonitorPresetStringValue;
      set => mainMonitorPresetStringValue = value;
    }

    public string AltTrimMonitorPresetStringValue
    {
      get => altTrimMonitorPresetStringValue;
      set => altTrimMonitorPresetStringValue = value;
    }

    public LedSwitchAssignerControlViewModel StoreAltTrimMonitorPreset => storeAltTrimMonitorPreset;

    public LedSwitchAssignerControlViewModel RecallAltTrimMonitorPreset => recallAltTrimMonitorPreset;
    public ValueDisplayStringViewModel DisplayAltTrimMonitorPreset => displayAltTrimMonitorPreset;

    /// <summary>
    /// Same rule as the external 1 legend but with no sum override: 0 gives "", and n from 1 to 24
    /// reads SelectSourceExt2[n - 1].
    /// </summary>
    public string SelectSourceExt2NumberLegend
    {
      get
      {
        var sourceNumber = (int)SelectSourceExt2Number.Value.Value;
        if (sourceNumber == 0)
        {
          return "";
        }

        return $"Ext 2: {SelectSourceExt2[sourceNumber - 1].FunctionLegend}";
      }
    }

    public ValueDisplayStringViewModel[] SourceExt1Labels => sourceExt1Labels;
    public ValueDisplayStringViewModel[] SourceExt2Labels => sourceExt2Labels;

    public ExternalMonitorSelectionAndLabellingViewModel SourceExt1Labeller => sourceExt1Labeller;

    public ExternalMonitorSelectionAndLabellingViewModel SourceExt1SumLabeller => sourceExt1SumLabeller;

    public ExternalMonitorSelectionAndLabellingViewModel SourceExt2Labeller => sourceExt2Labeller;

    private void OnSelectSourceExt1NumberChanged(object sender, PropertyChangedEventArgs e)
    {
      // The inner value object can report several property names; only "Value" refreshes the
      // legend.
      if (e.PropertyName.Equals("Value"))
      {
        OnPropertyChanged("SelectSourceExt1NumberLegend");
      }
    }

    private void OnSelectSourceExt2NumberChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("Value"))
      {
        OnPropertyChanged("SelectSourceExt2NumberLegend");
      }
    }

    /// <summary>
    /// The event arguments are ignored; any change of the LED state raises a refresh of the
    /// external 1 legend.
    /// </summary>
    private void OnExt1SumEnableChanged(object sender, EventArgs e)
    {
      OnPropertyChanged("SelectSourceExt1NumberLegend");
    }

    private void OnMainMonitorPresetTextChanged(object sender, EventArgs e)
    {
      // The raw input text is reformatted and prefixed; for example, "-12.5" becomes "Main:
      // -12dB".
      MainMonitorPresetStringValue = $"Main: {FormatPresetLevel(DisplayMainMonitorPreset.InputText)}";
      // Needed because the property setter raises nothing by itself.
      OnPropertyChanged("MainMonitorPresetStringValue");
    }

    private void OnAltTrimMonitorPresetTextChanged(object sender, EventArgs e)
    {
      // Same pattern as the main preset, with the "A Trim: " prefix; for example, "3.0" becomes "A
      // Trim: 3dB".
      AltTrimMonitorPresetStringValue = $"A Trim: {FormatPresetLevel(DisplayAltTrimMonitorPreset.InputText)}";
      OnPropertyChanged("AltTrimMonitorPresetStringValue");
    }

    /// <summary>
    /// Cuts the text at the first "." and appends "dB"; the comparison passed is culture-sensitive.
    /// </summary>
    private string FormatPresetLevel(string text)
    {
      var num = text.IndexOf(".", StringComparison.CurrentCulture);
      // Only a dot after the first character triggers the cut. "-6.25" gives "-6dB". ".5" (index
      // 0) and "6" (index -1) are returned unchanged, with no "dB" added.
      if (num > 0)
      {
        return text.Substring(0, num) + "dB";
      }

      return text;
    }

    /// <summary>
    /// Binds every child to a control identifier. It must follow construction, because it reads the
    /// children through their properties.
    /// </summary>
    public override void Load()
    {
      // Base loading runs before any control is bound.
      base.Load();
      // All assignments are built inside one scope marked as Regularity0. Disposing the scope ends that
      // registration batch.
      using (var scope = new AssignerScope {Regularity = NetworkTypes.AssignerRegularity.Regularity0})
      {
        // Each key is a distinct child instance. Adding the same instance twice to the initializer
        // would throw, so every control appears exactly once with its own identifier.
        scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
        {
          {DualMode, "MainMonitorControls.DualMode"},
          {SelectedMonitorSection, "MainMonitorControls.SelectedMonitorSection"},
          {MainMon1, "MainMonitorControls.MainMon1"},
          {MainMon2, "MainMonitorControls.MainMon2"},
          {AltMon1, "MainMonitorControls.AltMon1"},
          {AltMon2, "MainMonitorControls.AltMon2"},
          {OutputMain, "MainMonitorControls.OutputMainCtrl"},
          {OutputAlt, "MainMonitorControls.OutputAltCtrl"},
          {OutputPfl, "MainMonitorControls.OutputPflCtrl"},
          {Dim, "MainMonitorControls.DimCtrl"},
          {InputPfl, "MainMonitorControls.InputPflCtrl"},
          {InputAfl, "MainMonitorControls.InputAflCtrl"},
          {CutState, "MainMonitorControls.CutStateCtrl"},
          {DimState, "MainMonitorControls.DimStateCtrl"},
          {LRReverseState, "MainMonitorControls.LRReverseStateCtrl"},
          {LeftInvertState, "MainMonitorControls.LeftInvertStateCtrl"},
          {PFLToMainState, "MainMonitorControls.PFLToMainStateCtrl"},
          {AltMonitorState, "MainMonitorControls.AltMonitorStateCtrl"},
          {MonoState, "MainMonitorControls.MonoStateCtrl"},
          {StereoState, "MainMonitorControls.StereoStateCtrl"},
          {Ext1SumEnable, "MainMonitorControls.Ext1SumEnableCtrl"},
          {SelectSourceExt1OnOff, "MainMonitorControls.SelectSourceExt1Ctrl"},
          {SelectSourceExt1Number, "MainMonitorControls.SelectSourceExt1NumberCtrl"},
          {SelectSourceExt2OnOff, "MainMonitorControls.SelectSourceExt2Ctrl"},
          {SelectSourceExt2Number, "MainMonitorControls.SelectSourceExt2NumberCtrl"},
          {OutMainNumericalEntry, "MainMonitorControls.OutputMainNumericalEntryCtrl"},
          {OutAltNumericalEntry, "MainMonitorControls.OutputAltNumericalEntryCtrl"},
          {OutPflNumericalEntry, "MainMonitorControls.OutputPflNumericalEntryCtrl"},
          {DimNumericalEntry, "MainMonitorControls.DimNumericalEntryCtrl"},
          {InputPflNumericalEntry, "MainMonitorControls.InputPflNumericalEntryCtrl"},
          {InputAflNumericalEntry, "MainMonitorControls.InputAflNumericalEntryCtrl"},
          {StoreMainMonitorPreset, "MainMonitorControls.MainStorePresetLevelCtrl"},
          {RecallMainMonitorPreset, "MainMonitorControls.MainRecallPresetLevelCtrl"},
          {DisplayMainMonitorPreset, "MainMonitorControls.MainPresetLevelCtrl"},
          {StoreAltTrimMonitorPreset, "MainMonitorControls.AltTrimStorePresetLevelCtrl"},
          {RecallAltTrimMonitorPreset, "MainMonitorControls.AltTrimRecallPresetLevelCtrl"},
          {DisplayAltTrimMonitorPreset, "MainMonitorControls.AltTrimPresetLevelCtrl"}
        });

        // Five controls are bound for each of the 24 indices. Identifiers append the 1-based
        // number directly: index 0 gives "SelectSourceExt11Ctrl" and index 10 gives
        // "SelectSourceExt111Ctrl". Each resulting name stays distinct.
        for (var index = 0; index < NumberOfMonitorSources; index++)
        {
          // A new dictionary is built per index inside the same scope, so all 120 per-source
          // controls share the scope's regularity with the controls above.
          scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
          {
            {SelectSourceExt1[index], $"MainMonitorControls.SelectSourceExt1{index + 1}Ctrl"},
            {SelectSourceExt2[index], $"MainMonitorControls.SelectSourceExt2{index + 1}Ctrl"},
            {SelectSumSourceExt1[index], $"MainMonitorControls.SelectSumSourceExt1{index + 1}Ctrl"},
            {SourceExt1Labels[index], $"MainMonitorControls.External1SourceNameLabel{index + 1}Ctrl"},
            {SourceExt2Labels[index], $"MainMonitorControls.External2SourceNameLabel{index + 1}Ctrl"}
          });
        }
      }
    }
  }
}
