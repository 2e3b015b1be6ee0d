/*
 * Keeps a rolling loudness history for each of up to 64 meters and feeds them from a shared timer.
 * Every tick of the static timer calls OnRefreshTimerElapsed on each instance. That handler
 * refreshes the metered value of each active meter and writes it, stamped with the current time,
 * into that meter's LoudnessMeterHistoryBuffer. Events from assigner controls switch meters active
 * or inactive, and clear a buffer whenever that meter's reset count changes. Changes to the
 * combined meter's bars rebind which bar each metered value reads. LoadInScope creates the
 * reset-count and active controls, so it must run before MakeInitialAssignments, which assigns
 * them.
 */
namespace PRIRORA.Effects.ViewModels.Tools.LoudnessMeter
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
  using System;
  using System.ComponentModel;
  using System.Diagnostics;

  using AssignerLib;

  using MeterSlotsLib;

  using NetworkTypes;

  using Severity;

  using UIFramework;
  using UIFramework.Assigner;

  using UtilsLib;

  public class LoudnessMeterHistoryBuffersViewModel : ViewModel, ILoadsInAssignerScope, IMakesInitialAssignments
  {
    // The meter update must be at least 100ms
    private const double MinMeterUpdateMs = 100;

    /// <summary>
    /// Selects which history set an instance serves; ToDescription of the value is built into the
    /// assigner names in LoadInScope and MakeInitialAssignments.
    /// </summary>
    public enum Type
    {
      [Description("Momentary")]
      Momentary,

      [Description("ShortTerm")]
      ShortTerm
    }

    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LoudnessMeterHistoryBuffersViewModel");

    public const int MaxMeters = 64;

    /// <summary>
    /// Clamped to at least MinMeterUpdateMs: a configured 50 gives 100, a configured 250 stays 250.
    /// LoudnessMeterHistoryBuffer divides its three minutes by this, so 100 ms gives 180000 / 100 =
    /// 1800 slots per buffer.
    /// </summary>
    public static readonly double MeterUpdateMs = MeterSettings.MeterUpdateMs > MinMeterUpdateMs ? MeterSettings.MeterUpdateMs : MinMeterUpdateMs;

    /// <summary>
    /// Shared by all instances, each of which adds its own Elapsed handler, so one tick samples
    /// every instance. System.Timers.Timer raises Elapsed on a thread-pool thread.
    /// </summary>
    private static readonly System.Timers.Timer s_refreshTimer = new System.Timers.Timer(MeterUpdateMs);

    private readonly Type m_type;

    private readonly LoudnessMeterHistoryBuffer[] m_buffers = new LoudnessMeterHistoryBuffer[MaxMeters];

    private readonly MeteredValue[] m_meteredValues = new MeteredValue[MaxMeters];

    /// <summary>
    /// Last reset count seen for each meter; a buffer is cleared only when the incoming count
    /// differs from this.
    /// </summary>
    private readonly int[] m_resetCounts = new int[MaxMeters];

    /// <summary>
    /// Only meters flagged here are sampled by the timer.
    /// </summary>
    private readonly bool[] m_active = new bool[MaxMeters];

    private MeterViewModel m_combinedMeters;

    private EventAssignerControl m_resetCountControl;

    private EventAssignerControl m_activeControl;

    public LoudnessMeterHistoryBuffersViewModel(Type type)
    {
      this.m_type = type;

      for (int i = 0; i < MaxMeters; i++)
      {
        // NullValue matches the buffer's initial value of -999, and Max is used both within a slot
        // and across slots.
        m_meteredValues[i] = new MeteredValue
                               {
                                 NullValue = -999.0,
                                 ConversionMethod = MeteredValue.SlotValueConversionMethod.Max,
                                 CombinationMethod = MeteredValue.MultiSlotCombinationMethod.Max
                               };
        m_buffers[i] = new LoudnessMeterHistoryBuffer();
      }

      // Bars are linked to the metered values later, when SingleMeterBars changes.
      CombinedMeters = new MeterViewModel { MaxDisplayBars = MaxMeters };
      CombinedMeters.PropertyChanged += OnCombinedMetersPropertyChanged;

      // The first instance built starts the shared timer; later instances only add their handlers.
      s_refreshTimer.Elapsed += OnRefreshTimerElapsed;
      if (!s_refreshTimer.Enabled)
      {
        s_refreshTimer.Enabled = true;
      }
    }

    public LoudnessMeterHistoryBuffer[] Buffers
    {
      get
      {
        return m_buffers;
      }
    }

    public MeterViewModel CombinedMeters
    {
      get
      {
        return m_combinedMeters;
      }
      private set
      {
        m_combinedMeters = value;
      }
    }

    private void OnCombinedMetersPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Each of the 64 metered values takes the bar at its index, or null past the end; with 8
      // bars, indices 8 to 63 are unbound.
      if (e.PropertyName.Equals("SingleMeterBars"))
      {
        var meterBars = CombinedMeters.SingleMeterBars;
        for (int i = 0; i < MaxMeters; i++)
        {
          m_meteredValues[i].MeterInfo = i < meterBars.Count ? meterBars[i] : null;
        }
      }
    }

    /// <summary>
    /// Other event types are ignored. A list shorter than MaxMeters counts as 0 for the missing
    /// meters, so a meter whose stored count is 3 is reset when a 2-item list arrives.
    /// </summary>
    private void OnResetCountChanged(object sender, ValueEventArgs e)
    {
      var resetEvent = e as IntListValueEventArgs;
      if (resetEvent == null)
      {
        return;
      }

      var resetValues = resetEvent.IntListValue;
      for (int i = 0; i < MaxMeters; i++)
      {
        int newValue = i < resetValues.Count ? resetValues[i] : 0;
        if (m_resetCounts[i] != newValue)
        {
          m_resetCounts[i] = newValue;
          this.m_buffers[i].Reset();
        }
      }
    }

    /// <summary>
    /// Deactivating a meter calls Stop, which clears the buffer's last write time. The first sample
    /// after reactivation then gets a zero interval instead of one spanning the pause. Missing
    /// entries count as inactive.
    /// </summary>
    private void OnActiveChanged(object sender, ValueEventArgs e)
    {
      var activeEvent = e as BoolListValueEventArgs;
      if (activeEvent == null)
      {
        return;
      }

      var activeValues = activeEvent.BoolListValue;
      for (int i = 0; i < MaxMeters; i++)
      {
        bool isActive = (i < activeValues.Count) ? activeValues[i] : false;
        if (m_active[i] != isActive)
        {
          m_active[i] = isActive;
          if (!m_active[i])
          {
            this.m_buffers[i].Stop();
          }
        }
      }
    }

    /// <summary>
    /// If a tick fails, the error is traced and the tick is dropped. It is rethrown only when
    /// ProcessUtil.UnhandledExceptionsTerminateProcess is set. The thread's debug name is cleared
    /// in every case.
    /// </summary>
    private void OnRefreshTimerElapsed(object sender, EventArgs args)
    {
      try
      {
        ThreadManager.AddAndSetDebugName(@"Refresh");

        if (m_active == null)
        {
          return;
        }

        for (int i = 0; i < MaxMeters; i++)
        {
          if (m_active[i])
          {
            m_meteredValues[i].Refresh();
            // The timestamp lets the buffer store the gap since this meter's previous sample.
            this.m_buffers[i].WriteNewValue(m_meteredValues[i].Value, DateTime.Now);
          }
        }
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(TraceEventType.Error, 0, "Refresh failed with {0}", e);
        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
        {
          throw;
        }
      }
      finally
      {
        ThreadManager.ClearDebugName();
      }
    }

    #region Implementation of ILoadsInAssignerScope

    public void LoadInScope(AssignerScope assignerScope)
    {
      // Control names get a prefix built from the type, so each type's controls are kept apart.
      var subScope = new AssignerScope(assignerScope) { NamePrefix = @"LoudnessMeter" + this.m_type.ToDescription() + @"HistoryBuffer." };

      subScope.BuildAssignerControl(CombinedMeters, @"CombinedMeters");

      m_resetCountControl = new EventAssignerControl(subScope.NamePrefix + @"CombinedResetCount", subScope.Regularity, subScope.Regular, subScope.Index);
      m_resetCountControl.DisplayChanged += OnResetCountChanged;

      m_activeControl = new EventAssignerControl(subScope.NamePrefix + @"CombinedActive", subScope.Regularity, subScope.Regular, subScope.Index);
      m_activeControl.DisplayChanged += OnActiveChanged;
    }

    #endregion

    #region Implementation of IMakesInitialAssignments

    /// <summary>
    /// Each control is bound to a Regular function in Pane2, named from the type with a
    /// PowerHistory infix; the combined meters also go to Pane3.
    /// </summary>
    public void MakeInitialAssignments() {
      Assigner.TheAssigner.AssignById(CombinedMeters.ControlId, AssignerControlLocation.Pane3, new FunctionId(@"LoudnessMeter" + this.m_type.ToDescription() + @"PowerHistory.CombinedMeters", AssignerRegularity.Regular, 0, 0), AssignerFunctionLocation.Pane2);
      Assigner.TheAssigner.AssignById(m_activeControl, new FunctionId(@"LoudnessMeter" + this.m_type.ToDescription() + @"PowerHistory.CombinedActive", AssignerRegularity.Regular, 0, 0), AssignerFunctionLocation.Pane2);
      Assigner.TheAssigner.AssignById(m_resetCountControl, new FunctionId(@"LoudnessMeter" + this.m_type.ToDescription() + @"PowerHistory.CombinedResetCount", AssignerRegularity.Regular, 0, 0), AssignerFunctionLocation.Pane2);
    }

    #endregion
  }
}
