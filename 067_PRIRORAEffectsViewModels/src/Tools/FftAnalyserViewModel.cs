/*
 * View model for an FFT analyser rack panel that creates its assigner-bound child controls,
 * derives display state from meter graph sources and records spectrum history while playing. When
 * the Graph's source list changes, sources are split by horizontal position into a centre-left
 * side (XPos <= 0) and a right side (XPos > 0); that split drives the mono, difference and title
 * properties. When MasterGraph is prepared, the meters for each side are captured, along with a
 * history chosen per regularity/regular pair. A shared static 40 ms timer, subscribed from the
 * first attached view, reads those meters into the current history under m_historyLock while Play
 * is lit. LoadInScope must run to bind the controls by name and create the slot-frequency and
 * clear-spectrogram hooks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Media;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.Effects.ViewModels.Tools
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    using ViewModel = PRIRORA.UIFramework.ViewModel;
  public class FftAnalyserViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    /// <summary>
    /// Count of values every meter source must provide; both source-list handlers assert it, and
    /// each timer tick reads indexes 0 to 319.
    /// </summary>
    public const int NumFppoValues = 320;
    /// <summary>
    /// dB range shared by the centre-left and right heat maps.
    /// </summary>
    public const double SpectrogramMinDb = -60;
    public const double SpectrogramMaxDb = 0;

    /// <summary>
    /// dB range for difference mode; the difference heat map is built from SpectrogramMinDb to
    /// SpectrogramDiffModeMaxDb, which is the same -60 to 60.
    /// </summary>
    public const double SpectrogramDiffModeMinDb = -60;
    public const double SpectrogramDiffModeMaxDb = 60;

    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FftAnalyserViewModel");
    private static readonly HeatMap s_heatMapCentreLeft;
    private static readonly HeatMap s_heatMapRight;
    private static readonly HeatMap s_heatMapDiff;
    private static readonly string[] s_specgramClearLegends = { "Clr", "Clear" };
    /// <summary>
    /// One timer shared by every instance, with a 40 ms interval; each instance adds and removes
    /// its own Elapsed handler, so ticks arrive on a timer thread rather than the UI thread.
    /// </summary>
    private static readonly System.Timers.Timer s_masterMeterRefreshTimer = new System.Timers.Timer(40);

    static FftAnalyserViewModel()
    {
      s_heatMapCentreLeft = new HeatMap(SpectrogramMinDb, SpectrogramMaxDb, new[]
              {Color.FromRgb(85, 0, 127),
               Color.FromRgb(170, 0, 255),
               Color.FromRgb(247, 59, 171),
               Color.FromRgb(255, 191, 127),
               Color.FromRgb(255, 255, 255)});

      s_heatMapRight = new HeatMap(SpectrogramMinDb, SpectrogramMaxDb, new[]
              {Color.FromRgb(0, 63, 95),
               Color.FromRgb(0, 170, 255),
               Color.FromRgb(0, 255, 255),
               Color.FromRgb(0, 255, 170),
               Color.FromRgb(255, 255, 255)});

      // Ten colours from -60 to 60 dB: the centre-left colours reversed (white down to dark
      // purple) followed by the right colours (dark teal up to white), so both extremes are white
      // and values near zero are dark.
      s_heatMapDiff = new HeatMap(SpectrogramMinDb, SpectrogramDiffModeMaxDb,
                                  s_heatMapCentreLeft.Colours.Reverse().Concat(s_heatMapRight.Colours).ToArray());
    }

    /// <summary>
    /// Creates no label view models and leaves their units flag at true.
    /// </summary>
    public FftAnalyserViewModel()
      :this(false, true)
    {
    }


    /// <summary>
    /// Children are added before the event handlers are wired, so the handlers can rely on Graph,
    /// MasterGraph and Difference being non-null.
    /// </summary>
    public FftAnalyserViewModel(bool makeLabelViewModels, bool labelVmsInputTextIncludesUnits = true)
    {
        this.m_makeLabelViewModels = makeLabelViewModels;
        AddChildren(new ViewModel[]
        {
            this.m_offset = new SelectableRealAssignerControlData(),
            this.m_speedSlow = new LedSwitchAssignerControlViewModel(),
            this.m_speedFast = new LedSwitchAssignerControlViewModel(),
            this.m_graph = new MeterGraphViewModel(),
            this.m_masterGraph = new RegularityRegularMeterGraphViewModel(),
            this.m_showMax = new LedSwitchAssignerControlViewModel(),
            this.m_showUser = new LedSwitchAssignerControlViewModel(),
            this.m_userFreq = new RealAssignerControlViewModel(),
            this.m_userSlotIndex = new RealAsIntAssignerControlViewModel(),
            this.m_userTime = new RealAssignerControlViewModel(),
            this.m_difference = new LedSwitchAssignerControlViewModel(),
            this.m_play = new LedSwitchAssignerControlViewModel(),
            this.m_specgramMode = new LedSwitchAssignerControlViewModel(),
            this.m_specgramWipe = new LedSwitchAssignerControlViewModel(),
            this.m_specgramClear = new LedSwitchAssignerControlViewModel(),
        });

        // Label view models exist only when requested; otherwise OffsetLabel, UserFreqLabel and
        // UserTimeLabel stay null, and LoadInScope skips building them.
        if (this.m_makeLabelViewModels)
        {
            AddChildren(new ViewModel[]
            {
                this.m_offsetLabel = new ValueDisplayStringViewModel(),
                this.m_userFreqLabel = new ValueDisplayStringViewModel(),
                this.m_userTimeLabel = new ValueDisplayStringViewModel()
            });
            // Only the offset and user-frequency labels receive the units setting.
            OffsetLabel.InputTextIncludesUnits = labelVmsInputTextIncludesUnits;
            UserFreqLabel.InputTextIncludesUnits = labelVmsInputTextIncludesUnits;
        }

      Graph.SourceInfoListChanged += OnGraphSourceInfoListChanged;
      MasterGraph.Prepared += OnMasterGraphPrepared;
      Difference.BoolLedStateChanged += OnDifferenceBoolLedStateChanged;
    }

    public EffectsRackType EffectType
    {
      get { return EffectsRackType.FFTAnalyser; }
    }

    /// <summary>
    /// Picks the static heat map for a display; an unlisted display value asserts and returns null.
    /// </summary>
    public static HeatMap GetHeatMap(FftAnalyserDisplay display)
    {
      switch (display)
      {
        case FftAnalyserDisplay.CentreLeft:
          return s_heatMapCentreLeft;
        case FftAnalyserDisplay.Right:
          return s_heatMapRight;
        case FftAnalyserDisplay.RightLeftDifference:
          return s_heatMapDiff;
        default:
          PriroraAssert.Assert(false, "No map!");
          return null;
      }
    }

    //Controls

    public SelectableRealAssignerControlData Offset
    {
      get { return this.m_offset; }
    }

    public ValueDisplayStringViewModel OffsetLabel
    {
      get { return this.m_offsetLabel; }
    }

    public LedSwitchAssignerControlViewModel SpeedSlow
    {
      get { return this.m_speedSlow; }
    }

    public LedSwitchAssignerControlViewModel SpeedFast
    {
      get { return this.m_speedFast; }
    }

    public MeterGraphViewModel Graph
    {
      get { return this.m_graph; }
    }

    public RegularityRegularMeterGraphViewModel MasterGraph
    {
      get { return this.m_masterGraph; }
    }

    public LedSwitchAssignerControlViewModel ShowMax
    {
      get { return this.m_showMax; }
    }

    public LedSwitchAssignerControlViewModel ShowUser
    {
      get { return this.m_showUser; }
    }

    public RealAssignerControlViewModel UserFreq
    {
      get { return this.m_userFreq; }
    }

    public RealAsIntAssignerControlViewModel UserSlotIndex
    {
      get { return this.m_userSlotIndex; }
    }

    public ValueDisplayStringViewModel UserFreqLabel
    {
      get { return this.m_userFreqLabel; }
    }

    public RealAssignerControlViewModel UserTime
    {
      get { return this.m_userTime; }
    }

    public ValueDisplayStringViewModel UserTimeLabel
    {
      get { return this.m_userTimeLabel; }
    }

    public LedSwitchAssignerControlViewModel Difference
    {
      get { return this.m_difference; }
    }

    public LedSwitchAssignerControlViewModel Play
    {
      get { return this.m_play; }
    }

    public LedSwitchAssignerControlViewModel SpecgramMode
    {
      get { return this.m_specgramMode; }
    }

    public LedSwitchAssignerControlViewModel SpecgramWipe
    {
      get { return this.m_specgramWipe; }
    }

    public LedSwitchAssignerControlViewModel SpecgramClear
    {
      get { return this.m_specgramClear; }
    }

    public bool IsMono
    {
      get { return this.m_isMono; }
      private set
      {
        if (this.m_isMono != value)
        {
          this.m_isMono = value;
          OnPropertyChanged("IsMono");
        }
      }
    }

    private bool m_isMono;

    //Graph Bin Labels

    public List<double> SlotFreqs
    {
      get { return this.m_slotFreqs; }
      private set
      {
        if (this.m_slotFreqs != value)
        {
          this.m_slotFreqs = value;
          OnPropertyChanged("SlotFreqs");
        }
      }
    }

    /// <summary>
    /// Copies the incoming list into a new instance so the reference check in the SlotFreqs setter
    /// sees a change and raises the notification; arguments of any other type are ignored.
    /// </summary>
    protected virtual void OnSlotFreqsControlDisplayChanged(object sender, ValueEventArgs args)
    {
      var newFreqs = args as DoubleListValueEventArgs;
      if (newFreqs != null)
        SlotFreqs = new List<double>(newFreqs.DoubleListValue);
    }

    private List<double> m_slotFreqs;

    public List<string> SlotFreqLabels
    {
      get { return this.m_slotFreqLabels; }
      private set
      {
        if (this.m_slotFreqLabels != value)
        {
          this.m_slotFreqLabels = value;
          OnPropertyChanged("SlotFreqLabels");
        }
      }
    }

    /// <summary>
    /// Same copy-and-notify pattern as the slot frequencies, but for string labels.
    /// </summary>
    private void OnSlotFreqLabelsControlDisplayChanged(object sender, ValueEventArgs args)
    {
      var newBinLabels = args as StringListValueEventArgs;
      if (newBinLabels != null)
        SlotFreqLabels = new List<string>(newBinLabels.StringListValue);
    }

    private List<string> m_slotFreqLabels;

    public bool CentreLeftSourceExists
    {
      get { return this.m_centreLeftSourceExists; }
      private set
      {
        if (this.m_centreLeftSourceExists != value)
        {
          this.m_centreLeftSourceExists = value;
          OnPropertyChanged("CentreLeftSourceExists");
        }
      }
    }

    private bool m_centreLeftSourceExists;

    public bool RightSourceExists
    {
      get { return this.m_rightSourceExists; }
      private set
      {
        if (this.m_rightSourceExists != value)
        {
          this.m_rightSourceExists = value;
          OnPropertyChanged("RightSourceExists");
        }
      }
    }

    private bool m_rightSourceExists;

    public string Title1
    {
      get { return this.m_title1; }
      set
      {
        if (this.m_title1 != value)
        {
          this.m_title1 = value;
          OnPropertyChanged("Title1");
        }
      }
    }

    public string ShortTitle1
    {
      get { return this.m_shortTitle1; }
      set
      {
        if (this.m_shortTitle1 != value)
        {
          this.m_shortTitle1 = value;
          OnPropertyChanged("ShortTitle1");
        }
      }
    }

    private string m_title1;
    private string m_shortTitle1;

    public string Title2
    {
      get { return this.m_title2; }
      set
      {
        if (this.m_title2 != value)
        {
          this.m_title2 = value;
          OnPropertyChanged("Title2");
        }
      }
    }

    public string ShortTitle2
    {
      get { return this.m_shortTitle2; }
      set
      {
        if (this.m_shortTitle2 != value)
        {
          this.m_shortTitle2 = value;
          OnPropertyChanged("ShortTitle2");
        }
      }
    }

    private string m_title2;
    private string m_shortTitle2;

    /// <summary>
    /// Priority order is mono, then difference, then per-side titles; e.g. a lone source at XPos 0
    /// gives "MONO"/"M" and empty second titles, even though CentreLeftSourceExists is also true.
    /// </summary>
    private void UpdateTitles()
    {
      if (IsMono)
      {
        Title1 = "MONO";
        ShortTitle1 = "M";
        Title2 = string.Empty;
        ShortTitle2 = string.Empty;
      }
      else if (PlotSourceDifference)
      {
        Title1 = "RIGHT - LEFT";
        ShortTitle1 = "R-L";
        Title2 = string.Empty;
        ShortTitle2 = string.Empty;
      }
      else
      {
        if (CentreLeftSourceExists)
        {
          Title1 = "LEFT";
          ShortTitle1 = "L";
        }
        else
        {
          Title1 = string.Empty;
          ShortTitle1 = string.Empty;
        }

        if (RightSourceExists)
        {
          Title2 = "RIGHT";
          ShortTitle2 = "R";
        }
        else
        {
          Title2 = string.Empty;
          ShortTitle2 = string.Empty;
        }
      }
    }

    public bool PlotSourceDifference
    {
      get { return this.m_plotSourceDifference; }
      set
      {
        if (this.m_plotSourceDifference != value)
        {
          this.m_plotSourceDifference = value;
          OnPropertyChanged("PlotSourceDifference");
        }
      }
    }

    private bool m_plotSourceDifference;

    /// <summary>
    /// Difference plotting needs the Difference LED on and both sides present, so turning the LED
    /// on with only one source leaves this false.
    /// </summary>
    private void UpdatePlotSourceDifference()
    {
      PlotSourceDifference = Difference.BoolLedState && CentreLeftSourceExists && RightSourceExists;
    }

    public event Action CurrentDataSeriesFinished;

    public event Action HistoryChanged;

    /// <summary>
    /// Duration given to every history created in OnMasterGraphPrepared.
    /// </summary>
    public readonly static TimeSpan HistoryLength = TimeSpan.FromSeconds(30);
    /// <summary>
    /// One history per regularity/regular pair, kept for the life of the instance, so switching
    /// back to an earlier pair resumes its recorded data.
    /// </summary>
    private readonly Dictionary<Tuple<AssignerRegularity, int>, FftAnalyserHistory> m_histories =
      new Dictionary<Tuple<AssignerRegularity, int>, FftAnalyserHistory>();
    /// <summary>
    /// Guards the captured meters, History and m_meterValues between the timer thread and the
    /// UI-side handlers.
    /// </summary>
    private readonly object m_historyLock = new object();

    private readonly FftAnalyserMeterValues m_meterValues = new FftAnalyserMeterValues();
    private MeterEntry? m_centreLeftMeter;
    private MeterEntry? m_rightMeter;

    private FftAnalyserHistory m_history;
    public FftAnalyserHistory History
    {
      get
      {
        return this.m_history;
      }
      private set
      {
        this.m_history = value;
      }
    }

    /// <summary>
    /// Resetting the series start makes the next playing tick begin a new series in the new history
    /// before listeners are told.
    /// </summary>
    protected void OnHistoryChanged()
    {
      this.m_seriesStartTime = null;

      var handler = HistoryChanged;
      if (handler != null)
        handler();
    }

    /// <summary>
    /// The cast to a nullable entry makes FirstOrDefault return null when no source sits at XPos
    /// &lt;= 0, rather than a default meter entry.
    /// </summary>
    private static MeterEntry? GetCentreLeftMeter(List<MeterGraphPrepareEventArgs.SourceInfo> sourceInfoList)
    {
      return sourceInfoList.Where(info => info.FormattingInfo.XPos <= 0)
                          .Select(info => info.FirstMeter).Cast<MeterEntry?>()
                          .FirstOrDefault();
    }

    /// <summary>
    /// Mirror of GetCentreLeftMeter for sources at XPos &gt; 0; returns null when there are none.
    /// </summary>
    private static MeterEntry? GetRightMeter(List<MeterGraphPrepareEventArgs.SourceInfo> sourceInfoList)
    {
      return sourceInfoList.Where(info => info.FormattingInfo.XPos > 0)
                          .Select(info => info.FirstMeter).Cast<MeterEntry?>()
                          .FirstOrDefault();
    }

    /// <summary>
    /// Looks up or creates the history for the graph's current regularity/regular pair, then swaps
    /// in the meters and history together under the lock so a timer tick never sees meters from one
    /// source list paired with another's history.
    /// </summary>
    private void OnMasterGraphPrepared()
    {
      var newList = MasterGraph.SourceInfoList;
      if (newList == null)
        return;

      PriroraAssert.Assert(newList.ForAll(info => info.NumMeters == NumFppoValues),
                       "The DSP is providing an unexpected number of FFT values");

      var centreLeftMeter = GetCentreLeftMeter(newList);
      var rightMeter = GetRightMeter(newList);
      FftAnalyserHistory newHistory;
      var key = Tuple.Create(MasterGraph.Regularity, MasterGraph.Regular);
      if (!this.m_histories.TryGetValue(key, out newHistory))
      {
        newHistory = new FftAnalyserHistory(HistoryLength);
        this.m_histories.Add(key, newHistory);
      }

      // Compared before the swap so the change event fires only when a different history object is
      // selected, and it is raised outside the lock.
      var changed = History != newHistory;

      lock (this.m_historyLock)
      {
        this.m_centreLeftMeter = centreLeftMeter;
        this.m_rightMeter = rightMeter;
        History = newHistory;
      }

      if (changed)
        OnHistoryChanged();
    }

    /// <summary>
    /// Updates only the displayed source flags and titles; the meters recorded into history come
    /// from MasterGraph instead.
    /// </summary>
    private void OnGraphSourceInfoListChanged()
    {
      var newList = Graph.SourceInfoList;
      if (newList == null)
        return;

      PriroraAssert.Assert(newList.ForAll(info => info.NumMeters == NumFppoValues),
                       "The DSP is providing an unexpected number of FFT values");

      CentreLeftSourceExists = GetCentreLeftMeter(newList).HasValue;
      RightSourceExists = GetRightMeter(newList).HasValue;

      // Mono means exactly one source and that source centred; one source at XPos -1 is
      // centre-left but not mono.
      IsMono = newList.Count == 1
               && newList[0].FormattingInfo.XPos.Equals(0);

      UpdatePlotSourceDifference();
      UpdateTitles();
    }

    private void OnDifferenceBoolLedStateChanged(object sender, EventArgs args)
    {
      UpdatePlotSourceDifference();
      UpdateTitles();
    }

    /// <summary>
    /// Called by the clear-spectrogram assigner function; does nothing until a history has been
    /// selected.
    /// </summary>
    private void ClearHistory()
    {
      lock (this.m_historyLock)
      {
        if (History != null)
          History.Clear();
      }
    }

    /// <summary>
    /// Enables the shared timer when needed; LastViewDetached only unsubscribes, so the timer keeps
    /// running for other instances.
    /// </summary>
    public override void FirstViewAttached()
    {
      base.FirstViewAttached();

      this.m_seriesStartTime = null;

      s_masterMeterRefreshTimer.Elapsed += RefreshMasterMeters;

      if (!s_masterMeterRefreshTimer.Enabled)
        s_masterMeterRefreshTimer.Enabled = true;
    }

    public override void LastViewDetached()
    {
      base.LastViewDetached();
      s_masterMeterRefreshTimer.Elapsed -= RefreshMasterMeters;
    }

    /// <summary>
    /// Runs on each timer tick; while Play is lit it records one frame, and on the first tick after
    /// Play goes dark it ends the series.
    /// </summary>
    private void RefreshMasterMeters(object sender, EventArgs args)
    {
      try
      {
        if (Play.BoolLedState)
        {
          // A new series starts when none is active or when the clock has moved behind the
          // recorded start.
          var now = DateTime.Now;
          if (this.m_seriesStartTime == null ||
              now < this.m_seriesStartTime.Value)
            this.m_seriesStartTime = now;

          lock (this.m_historyLock)
          {
            // Reads meters 0 to NumFppoValues-1 from whichever side meters are currently captured
            // and writes them with the current time and series start.
            this.m_meterValues.ReadMeters(this.m_centreLeftMeter,
                                                    this.m_rightMeter,
                                                    0,
                                                    NumFppoValues-1);
            if (History != null)
              History.WriteToHistory(this.m_meterValues, now, this.m_seriesStartTime.Value);
          }
        }
        else if (this.m_seriesStartTime != null)
        {
          // Clearing the start first means CurrentDataSeriesFinished fires once per series, not on
          // every idle tick.
          this.m_seriesStartTime = null;

          var handler = CurrentDataSeriesFinished;
          if (handler != null)
            handler();
        }
      }
      catch (Exception ex)
      {
        // Errors are traced; they propagate out of the timer handler only when the process is set
        // to terminate on unhandled exceptions.
        s_trace.TraceEvent(TraceEventType.Error, 0, "RefreshMasterMeters caught exception: {0}", ex);
        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
          throw;
      }
    }

    /// <summary>
    /// Binds each child control to the scope under the given name, then creates the extra controls
    /// and the clear function once.
    /// </summary>
    public void LoadInScope(AssignerScope scope)
    {
      scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
      {
        {Offset, "Offset"},
        {SpeedSlow, "SpeedSlow"},
        {SpeedFast, "SpeedFast"},
        {Graph, "Graph"},
        {MasterGraph, "MasterGraph"},
        {ShowMax, "ShowMax"},
        {ShowUser, "ShowUser"},
        {UserFreq, "UserFreq"},
        {UserSlotIndex, "UserSlotIndex"},
        {UserTime, "UserTime"},
        {Difference, "Difference"},
        {Play, "Play"},
        {SpecgramMode, "SpecgramMode"},
        {SpecgramWipe, "SpecgramWipe"},
        {SpecgramClear, "SpecgramClear"}
      });

      if (this.m_makeLabelViewModels)
      {
        scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
        {
          {OffsetLabel, "OffsetLabel"},
          {UserFreqLabel, "UserFreqLabel"},
          {UserTimeLabel, "UserTimeLabel"}
        });
      }

      // The null checks make repeated calls keep the first scope's controls and avoid adding
      // duplicate DisplayChanged handlers.
      if (this.m_slotFreqsControl == null)
      {
        this.m_slotFreqsControl = new EventAssignerControl(scope.NamePrefix + "SlotFreqs",
                                                                scope.Regularity,
                                                                scope.Regular,
                                                                scope.Index);

        this.m_slotFreqsControl.DisplayChanged += OnSlotFreqsControlDisplayChanged;
      }

      if (this.m_slotFreqLabelsControl == null)
      {
        this.m_slotFreqLabelsControl = new EventAssignerControl(scope.NamePrefix + "SlotFreqLabels",
                                                              scope.Regularity,
                                                              scope.Regular,
                                                              scope.Index);

        this.m_slotFreqLabelsControl.DisplayChanged += OnSlotFreqLabelsControlDisplayChanged;
      }

      if (this.m_specgramClearFunction == null)
      {
        // Switching this function triggers ClearHistory, with the two legend strings supplied for
        // its display.
        this.m_specgramClearFunction = new EventTriggerSwitchAssignerFunction(scope.NamePrefix + "SpecgramClear",
                                                                        scope.Regularity,
                                                                        scope.Regular,
                                                                        scope.Index,
                                                                        s_specgramClearLegends,
                                                                        ClearHistory);

        this.m_specgramClearFunction.SetBaseColour(LedColourType.Res, true);

        // Attaches the clear function to the SpecgramClear control's base location, looked up by
        // that control's id.
        Assigner.TheAssigner.AssignById(SpecgramClear.ControlId,
                                        AssignerControlLocation.Base, this.m_specgramClearFunction);
      }
    }

    /// <summary>
    /// Start of the series being recorded while Play is lit; null when no series is active.
    /// </summary>
    private DateTime? m_seriesStartTime;
    private SelectableRealAssignerControlData m_offset;// Offset
    private ValueDisplayStringViewModel m_offsetLabel;// OffsetLabel
    private LedSwitchAssignerControlViewModel m_speedSlow;// SpeedSlow
    private LedSwitchAssignerControlViewModel m_speedFast;// SpeedFast
    private MeterGraphViewModel m_graph;// Graph
    private RegularityRegularMeterGraphViewModel m_masterGraph;// MasterGraph

    private LedSwitchAssignerControlViewModel m_showMax;// ShowMax
    private LedSwitchAssignerControlViewModel m_showUser;// ShowUser
    private RealAssignerControlViewModel m_userFreq;// UserFreq
    private RealAsIntAssignerControlViewModel m_userSlotIndex;// UserSlotIndex
    private ValueDisplayStringViewModel m_userFreqLabel;// UserFreqLabel
    private RealAssignerControlViewModel m_userTime;// UserTime
    private ValueDisplayStringViewModel m_userTimeLabel;// UserTimeLabel
    private LedSwitchAssignerControlViewModel m_difference;// Difference
    private LedSwitchAssignerControlViewModel m_play;// Play
    private LedSwitchAssignerControlViewModel m_specgramMode;// SpecgramMode
    private LedSwitchAssignerControlViewModel m_specgramWipe;// SpecgramWipe
    private LedSwitchAssignerControlViewModel m_specgramClear;// SpecgramClear

    /// <summary>
    /// Set once in the constructor; decides whether label view models are created and bound.
    /// </summary>
    private bool m_makeLabelViewModels;
    private EventAssignerControl m_slotFreqsControl;
    private EventAssignerControl m_slotFreqLabelsControl;
    private EventTriggerSwitchAssignerFunction m_specgramClearFunction;
  }
}
