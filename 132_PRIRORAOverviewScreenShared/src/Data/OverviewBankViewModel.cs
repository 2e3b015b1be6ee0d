/*
 * A view model for one numbered bank of overview strips. Building it creates Count strip children
 * and adds the instance to a static list, which the console "OverviewBanks Show" command prints.
 * Load runs child loading inside a group assigner scope named from the two-digit bank number.
 * MakeInitialAssignments then creates the bank's group assigner, subscribes to the "Overview"
 * layer, registers one select-switch function per strip and links each strip's global control
 * group to its function group. The displayed bank number starts equal to Number and is moved by a
 * bank offset, a strip offset or a layer swap; each change goes to the group assigner and
 * refreshes Title and Visible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.CmdInterp;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.SelectSwitchManager;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.OverviewScreen.Shared.Data {
  public class OverviewBankViewModel : ContainerViewModel, IMakesInitialAssignments {
    private static readonly SeverityTraceSource s_trace =
        new SeverityTraceSource("OverviewBankViewModel", SourceLevels.Information);
    /// <summary>
    /// Every instance is added here by the constructor and never removed, so ShowCmd lists each
    /// bank ever built.
    /// </summary>
    private static readonly List<OverviewBankViewModel> s_allOverviewBankViewModels =
        new List<OverviewBankViewModel>();

    private int m_displayBankNumber;
    private int m_number;
    private IAssignerLayer m_layer;
    private OverviewBankGroupAssigner m_overviewBankGroupAssigner;
    private string m_title;
    private int m_count;
    private bool m_visible;
    private LedColourType m_colour;
    /// <summary>
    /// While true, the title follows the layer's bank name; SetTitle clears it and ResetTitle sets
    /// it again.
    /// </summary>
    private bool m_autoUpdateTitle = true;

    public OverviewBankViewModel(int number, int count) {
      s_allOverviewBankViewModels.Add(this);
      // In design mode the strip count is fixed at 16 whatever the argument; assigning Count
      // builds the strips.
      Count = (UtilsLib.ProcessUtil.IsInDesignMode) ? 16 : count;
      Number = number;
    }

    public ReadOnlyObservableCollection<OverviewStripViewModel> Strips { get; private set; }

    /// <summary>
    /// Registers the "OverviewBanks" command level and its "Show" command on the shared interpreter
    /// once, when the type is first used.
    /// </summary>
    static OverviewBankViewModel() {
      var showEventCommand = new CmdLevel("OverviewBanks", "Commands for the OverviewBankViewModel");
      Singleton<Interp>.Instance.AddCmd(showEventCommand);
      showEventCommand.AddCmd(new Cmd("Show", "Show all the OverviewBankViewModels", ShowCmd));
    }

    private static void ShowCmd() {
      Console.WriteLine("A list of all OverviewBankViewModels:");
      foreach (var var in s_allOverviewBankViewModels) {
        var.Show("  ");
      }
    }

    public void Show(string preamble) {
      Console.WriteLine($"{preamble}Number: {m_number} Title: {Title}");
      Console.WriteLine($"{preamble}  m_displayBankNumber: {m_displayBankNumber}");
      Console.WriteLine($"{preamble}  Count: {m_count}");
      Console.WriteLine($"{preamble}  m_autoUpdateTitle: {m_autoUpdateTitle}");
      Console.WriteLine($"{preamble}  Visible: {Visible}");
      Console.WriteLine($"{preamble}  Colour: {Colour}");

      Console.WriteLine($"{preamble}  OverviewBankGroupAssigner:");
      if (m_overviewBankGroupAssigner == null) {
        Console.WriteLine($"{preamble}    NULL");
      }
      else {
        m_overviewBankGroupAssigner.Show($"{preamble}    ");
      }
    }

    public int Number {
      get { return m_number; }
      private set {
        m_number = value;
        // Number and the displayed bank number start equal; afterwards only SetDisplayBankNumber
        // moves the displayed one.
        m_displayBankNumber = value;
      }
    }

    public string Title {
      get { return m_title; }
      private set {
        // The null check lets the first assignment always succeed; later it raises a change only
        // when the text differs.
        if (m_title == null || !m_title.Equals(value)) {
          m_title = value;
          OnPropertyChanged();
        }
      }
    }

    public int Count {
      get { return m_count; }
      private set {
        m_count = value;
        BuildStrips();
      }
    }

    public bool Visible {
      get { return m_visible; }
      internal set {
        if (m_visible != value) {
          m_visible = value;
          OnPropertyChanged();
        }
      }
    }

    public LedColourType Colour {
      get { return m_colour; }
      internal set {
        if (m_colour != value) {
          m_colour = value;
          OnPropertyChanged();
        }
      }
    }

    private void BuildStrips() {
      // Strips are numbered 1 to Count; each Count assignment builds a new collection and adds its
      // strips as children.
      AddChildren(Strips = Enumerable.Range(1, Count).Select(n => new OverviewStripViewModel(n)).BuildReadOnlyObservableCollection());
    }

    public override void Load() {
      base.Load();
      // For example, Number 3 gives group regular 3 and prefix "OverviewBank03.", which each strip
      // extends with its own control names.
      using (var assignerScope = new AssignerScope() {
        Regularity = AssignerRegularity.Group,
        Regular = Number,
        NamePrefix = "OverviewBank" + Number.ToString("D2") + "."
      }) {
        LoadAllScopedChildren(assignerScope);
      }
    }

    void IMakesInitialAssignments.MakeInitialAssignments() {
      // The group assigner must be created here before SwapLayer or SetDisplayBankNumber is used,
      // since both call into it.
      m_overviewBankGroupAssigner = new OverviewBankGroupAssigner("OverviewBank" + Number.ToString("D2"), "OverviewFunctions", m_displayBankNumber, false);
      m_layer = Singleton<LayerManager>.Instance.GetLayer("Overview");
      if (m_layer != null)
        m_layer.OnLayerChanged += Layer_OnLayerChanged;

      var assignerFunctionIds = new List<NetworkFunctionId>();
      // Select-switch function regulars are 1-based, so strip i+1 matches the strip's own Number.
      for (var i = 0; i < Count; ++i)
        assignerFunctionIds.Add(new NetworkFunctionId("OverviewBank" + Number.ToString("D2") + ".SelectSwitch", AssignerRegularity.SingleFunction, 1 + i, 0, AssignerFunctionLocation.DefaultDsp));
      OverviewBankSelectSwitchManager.Instance.AddBank(Number, assignerFunctionIds, m_overviewBankGroupAssigner);

      // With Count 8 this links regulars 1 to 8 of GlobalStripControls to the same regulars of
      // GlobalStripFunctions.
      for (var i = 0; i < Count; ++i)
        Singleton<GroupManager>.Instance.Assign(new ControlGroupId("OverviewBank" + Number.ToString("D2") + ".GlobalStripControls", AssignerRegularity.SingleFunction, 1 + i, 0),
            new FunctionGroupId("OverviewBank" + Number.ToString("D2") + ".GlobalStripFunctions", AssignerRegularity.SingleFunction, 1 + i, 0));
    }

    private void AutoUpdateTitle() {
      if (m_autoUpdateTitle) {
        // With no layer the title becomes empty, which UpdateVisibility turns into a hidden bank.
        Title = m_layer != null ? m_layer.LongBankName(m_displayBankNumber) : "";
      }
    }

    private void UpdateVisibility() {
      // A bank is shown only while its title has text.
      Visible = Title.Length > 0;
    }

    internal void SetTitle(string title) {
      // A fixed title stops layer changes from overwriting it until ResetTitle is called.
      m_autoUpdateTitle = false;
      Title = title;
      UpdateVisibility();
    }

    internal void ResetTitle() {
      m_autoUpdateTitle = true;
      AutoUpdateTitle();
      UpdateVisibility();
    }

    /// <summary>
    /// Both indices are ignored; any layer change just refreshes the title and visibility.
    /// </summary>
    private void Layer_OnLayerChanged(int index1, int index2) {
      AutoUpdateTitle();
      UpdateVisibility();
    }

    public void SwapAndResetLayer(string layerName) {
      SwapLayer(layerName);
      // A null or empty layer name goes back to bank 1; any other name goes back to the bank's own
      // number.
      SetDisplayBankNumber(string.IsNullOrEmpty(layerName) ? 1 : Number);
      ResetTitle();
      Colour = LedColourType.Off;
    }

    public void SwapLayer(string newLayerName) {
      // Unsubscribing from the old layer first means only the current layer's changes refresh this
      // bank.
      if (m_layer != null)
        m_layer.OnLayerChanged -= Layer_OnLayerChanged;
      m_layer = Singleton<LayerManager>.Instance.GetLayer(newLayerName);
      if (m_layer != null) {
        // If the name is not found, m_layer stays null and the assigner is not swapped; the
        // refresh below then leaves an empty title and a hidden bank.
        m_overviewBankGroupAssigner.SwapLayer(newLayerName, m_displayBankNumber);
        m_layer.OnLayerChanged += Layer_OnLayerChanged;
      }
      Layer_OnLayerChanged(0, 0);
    }

    public void SetDisplayBankNumber(int newNumber) {
      // Displayed bank numbers are 1-based; zero or negative values are logged and ignored.
      if (newNumber < 1) {
        s_trace.TraceEvent(TraceEventType.Error, 0,
            $"SetDisplayBankNumber: Asked to set bank number to invalid value {newNumber}");
        return;
      }
      // Only a real change reaches the assigner and refreshes the title and visibility.
      if (newNumber != m_displayBankNumber) {
        m_displayBankNumber = newNumber;
        m_overviewBankGroupAssigner.SwapLayer(null, m_displayBankNumber);
        Layer_OnLayerChanged(0, 0);
      }
    }

    public void SetBankOffset(int newOffset) {
      // The offset is relative to the bank's own number: Number 2 with offset 1 shows bank 3,
      // while offset -2 gives 0, which SetDisplayBankNumber rejects.
      if (Number + newOffset != m_displayBankNumber) {
        SetDisplayBankNumber(Number + newOffset);
      }
    }

    public void SetStripOffset(int newOffset) {
      // Turns a 1-based strip offset into whole banks: with Count 8, offsets 1 to 8 give 0, 9
      // gives 1, and 0 gives floor(-1/8) = -1, because Floor rounds negatives down.
      int newBankOffset = (int)Math.Floor((double)(newOffset - 1) / Count);

      SetBankOffset(newBankOffset);
    }
  }
}
