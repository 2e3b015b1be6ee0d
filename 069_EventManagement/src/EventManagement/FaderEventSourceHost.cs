/*
 * Turns one or more audio-path faders into a boolean event source. Update looks up the configured
 * regularity and regular, or every regular when m_ignoreRegular is set. For each path in use it
 * creates a gain control and a mute control, assigns them to the FaderGain and FaderMute
 * functions, and subscribes to the path's InUseChanged event. Display callbacks from those
 * controls store gain and mute per regular under m_lock, and UpdateTriggerStatus combines them
 * into the host status. Configuration arrives through SetConfiguration, which stores the trigger
 * settings and calls UpdateIfAllowed, and Destroy undoes everything Update registered.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using PRIRORA.AssignerLib;
using PRIRORA.EventManagement;
using PRIRORA.EventManagement.Hosts.AudioServerInterfaces;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using EventModuleHostMemento = PRIRORA.EventManagement.EventModuleHost.EventModuleHostMemento;

#endregion

namespace EventManagement
{
  internal class FaderEventSourceHost : EventSourceHost
  {
    #region Control Names

    private const string MuteControlName = "FaderEventSourceHost_Mute";
    private const string GainControlName = "FaderEventSourceHost_Gain";

    #endregion
    
    /// <summary>
    /// Controls created by Update, keyed by regular; the callbacks find a sender's regular by
    /// searching these values.
    /// </summary>
    protected Dictionary<int, EventAssignerControl> m_gainControls = new Dictionary<int, EventAssignerControl>();
    protected Dictionary<int, EventAssignerControl> m_muteControls = new Dictionary<int, EventAssignerControl>();

    protected AssignerRegularity m_regularity;
    protected int m_regular;
    /// <summary>
    /// When true, Update covers every regular of m_regularity instead of only m_regular.
    /// </summary>
    protected bool m_ignoreRegular;
    /// <summary>
    /// Zero selects the plain FaderGain and FaderMute functions; any other value n appends n+1, so
    /// 1 gives FaderGain2.
    /// </summary>
    protected int m_faderIndex;
    /// <summary>
    /// When true, a muted fader is judged by its gain alone.
    /// </summary>
    protected bool m_ignoreMute;

    /// <summary>
    /// Last reported gain and mute per regular, shared by the display callbacks and
    /// UpdateTriggerStatus and guarded by m_lock. A regular counts only once both values are known.
    /// </summary>
    private readonly Dictionary<int, double> m_gainValues = new Dictionary<int, double>();
    private readonly Dictionary<int, bool> m_muteStates = new Dictionary<int, bool>();
    /// <summary>
    /// Regulars that currently meet the trigger condition; the host status is true while this list
    /// is non-empty.
    /// </summary>
    private readonly List<int> m_triggeredRegulars = new List<int>();

    /// <summary>
    /// Threshold and direction: in above mode gain &gt;= value triggers, otherwise gain &lt; value
    /// triggers.
    /// </summary>
    private double m_triggerGainValue;
    private bool m_triggerGainAbove;

    private readonly object m_lock = new object();

    /// <summary>
    /// Paths whose InUseChanged event is currently subscribed, so Destroy() can detach them all.
    /// </summary>
    private readonly List<IEventManagerAccessiblePath> m_subscribedPaths = new List<IEventManagerAccessiblePath>();

    public FaderEventSourceHost(int eventRoutingId, int parentRoutingId, SeverityTraceSource traceSource)
      : base(eventRoutingId, parentRoutingId, traceSource)
    {
    }

    public FaderEventSourceHost(int eventRoutingId, int parentRoutingId, SeverityTraceSource traceSource,
      double triggerGainValue, bool triggerGainAbove)
      : this(eventRoutingId, parentRoutingId, traceSource)
    {
      m_triggerGainValue = triggerGainValue;
      m_triggerGainAbove = triggerGainAbove;
    }
    
    protected override string DebugTracableTypeName => "FaderEventSourceHost";
    public AssignerRegularity Regularity => m_regularity;
    public int Regular => m_regular;

    #region Private and protected methods

    #region Internal events handling

    /// <summary>
    /// Returns true if the specified path is actually valid and inUse
    /// </summary>
    /// <param name="regularity"></param>
    /// <param name="regular"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    private bool IsPathInUse(AssignerRegularity regularity, int regular, out IEventManagerAccessiblePath path)
    {
      // The check tests the host's own m_regularity; while that is Null no lookup happens, and the
      // result is false with a null path.
      if (m_regularity == AssignerRegularity.Null)
      {
        path = null;
      }
      else
      {
        path = Singleton<EventManager>.Instance.PathAccessor.GetPath(regularity, regular);

        if (path == null)
        {
          TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
            "Failed to find Path for {0} {1}", regularity, regular);
        }
      }

      // A missing path and a path that is not in use both yield false.
      return path?.InUse ?? false;
    }


    /// <summary>
    /// Handles path status change notification, that we are subscribed to
    /// Disables/Enables source accordingly
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnPathInUseChanged(object sender, EventArgs e)
    {
      IEventManagerAccessiblePath pci = sender as IEventManagerAccessiblePath;

      if (pci != null)
      {
        // Only a change to not-in-use triggers a rebuild: that path's controls are dropped and the
        // selected module is asked to refresh.
        if (IsPathInUse(pci.RegularAndRegularity.Regularity, pci.RegularAndRegularity.Regular, out IEventManagerAccessiblePath path) == false)
        {
          UpdateIfAllowed();
          Singleton<EventManager>.Instance.RequestUpdateSelectedModule(m_eventRoutingId, m_parentRoutingId);
        }
      }
    }

    #endregion



    /// <summary>
    /// Re-builds the defined functions from the specified path in its entirety
    /// </summary>
    protected override void Update()
    {
      // Clear any existing FunctionId registrations first
      Destroy();

      base.Update();

      IEnumerable<int> regitems;

      if (!m_ignoreRegular)
      {
        regitems = new[] { m_regular };
      }
      else
      {
        regitems = m_regularity.AllRegulars();
      }

      foreach (int regval in regitems)
      {
        // A regular gets controls only if its path exists and is in use, the regularity is set,
        // and the value is at least the regularity's minimum. Other regulars are skipped silently.
        if (IsPathInUse(m_regularity, regval, out IEventManagerAccessiblePath path) &&
            m_regularity != AssignerRegularity.Null && regval >= m_regularity.Min())
        {
          FunctionId id;
          EventAssignerControl control;

          #region Channel Gain

          // Example: fader index 1 and regular 5 give function FaderGain2 on regular 5, with the
          // control name FaderEventSourceHost_Gain5.
          id = new FunctionId("FaderGain" + (m_faderIndex == 0 ? "" : (m_faderIndex + 1).ToString()), m_regularity, regval, 0);
          control = new EventAssignerControl(new ControlId(GainControlName + regval, AssignerRegularity.C3, m_eventRoutingId, m_parentRoutingId));

          // Add throws on a repeated key; the Destroy call at the start of Update empties the
          // dictionary so each rebuild starts clean.
          m_gainControls.Add(regval, control);
          
          // Prepare changes clamp the trigger level, while display changes feed the trigger state.
          control.PrepareChanged += OnGainPrepareChanged;
          control.DisplayChanged += OnGainDisplayChanged;

          PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(control, id, AssignerFunctionLocation.Both);

          #endregion

          #region Channel Mute

          id = new FunctionId("FaderMute" + (m_faderIndex == 0 ? "" : (m_faderIndex + 1).ToString()), m_regularity, regval, 0);
          control = new EventAssignerControl(new ControlId(MuteControlName + regval, AssignerRegularity.C3, m_eventRoutingId, m_parentRoutingId));

          m_muteControls.Add(regval, control);

          // The mute control gets no prepare handler; only its displayed state is used.
          control.DisplayChanged += OnMuteDisplayChanged;

          PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(control, id, AssignerFunctionLocation.Both);

          #endregion

          // Each subscribed path is recorded so that Destroy() can unsubscribe all of them.
          path.InUseChanged += OnPathInUseChanged;
          m_subscribedPaths.Add(path);
        }
      }

      // When nothing could be assigned, the configuration collapses to Null and 0, and later
      // mementos and event args carry those values.
      if (m_gainControls.Count == 0 && m_muteControls.Count == 0)
      {
        m_regularity = AssignerRegularity.Null;
        m_regular = 0;
      }
    }


    /// <summary>
    /// De-Registers all function registrations encapsulated by this event source host, and
    /// removes any lingering state from this object
    /// </summary>
    public override void Destroy()
    {
      // unsubscribe functions: every recorded path is detached
      foreach (IEventManagerAccessiblePath subscribed in m_subscribedPaths)
      {
        subscribed.InUseChanged -= OnPathInUseChanged;
      }

      m_subscribedPaths.Clear();

      foreach (EventAssignerControl control in m_gainControls.Values)
      {
        control.DisplayChanged -= OnGainDisplayChanged;
        control.PrepareChanged -= OnGainPrepareChanged;

        control.PrepareForDestroy();
      }

      m_gainControls.Clear();

      foreach (EventAssignerControl control in m_muteControls.Values)
      {
        control.DisplayChanged -= OnMuteDisplayChanged;
        control.PrepareForDestroy();
      }

      m_muteControls.Clear();

      // The caches are cleared under the same lock the callbacks use, so gain or mute from a
      // removed regular no longer counts toward the status.
      lock (m_lock)
      {
        m_triggeredRegulars.Clear();
        m_gainValues.Clear();
        m_muteStates.Clear();
      }

      base.Destroy();
    }

    /// <summary>
    /// A fader updates path changed event handler
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnGainPrepareChanged(object sender, PrepareEventArgs e)
    {
      // first, see if the sender is one of our control ids
      EventAssignerControl ctl = sender as EventAssignerControl;
      // FirstOrDefault yields 0 when the sender is not one of this host's gain controls.
      int indx = m_gainControls
        .Where(kvp => kvp.Value.Equals(ctl))
        .Select(kvp => kvp.Key)
        .FirstOrDefault();

      RealPrepareEventArgs pc = e as RealPrepareEventArgs;

      // Only the control for the configured regular clamps the threshold into its travel range.
      // For example, with TravelMin -90 and TravelMax 10, a trigger of -100 becomes -90, while -50
      // stays as it is.
      if (ctl != null && pc != null && indx == m_regular)
      {
        m_triggerGainValue = Math.Min(pc.TravelMax, Math.Max(pc.TravelMin, m_triggerGainValue));
      }
    }

    private void OnGainDisplayChanged(object sender, ValueEventArgs e)
    {
      // first, see if the sender is one of our control ids
      EventAssignerControl ctl = sender as EventAssignerControl;
      int indx = m_gainControls
        .Where(kvp => kvp.Value.Equals(ctl))
        .Select(kvp => kvp.Key)
        .FirstOrDefault();

      DisplayRealValueEventArgs val = e as DisplayRealValueEventArgs;

      if (val != null && ctl != null)
      {
        lock (m_lock)
        {
          // EffectiveValue is cached per regular. UpdateTriggerStatus still runs when the args are
          // not real values, re-evaluating the regular with its cached state.
          m_gainValues[indx] = val.EffectiveValue;
        }
      }
      UpdateTriggerStatus(indx);
    }

    private void OnMuteDisplayChanged(object sender, ValueEventArgs e)
    {
      // first, see if the sender is one of our control ids
      EventAssignerControl ctl = sender as EventAssignerControl;
      int indx = m_muteControls
        .Where(kvp => kvp.Value.Equals(ctl))
        .Select(kvp => kvp.Key)
        .FirstOrDefault();

      SwitchValueEventArgs sval = e as SwitchValueEventArgs;
      LedValueEventArgs lval = e as LedValueEventArgs;

      // A Push or DPush from a switch, or an LED reported On, means muted; any other args count as
      // unmuted.
      bool muting = false;

      if (sval != null)
      {
        if (sval.SwitchValue == SwitchEventType.Push || sval.SwitchValue == SwitchEventType.DPush)
        {
          muting = true;
        }
      }
      else if (lval != null)
      {
        if (lval.LedStatus == LedStatus.On)
        {
          muting = true;
        }
      }

      if (ctl != null)
      {
        lock (m_lock)
        {
          m_muteStates[indx] = muting;
        }
      }

      UpdateTriggerStatus(indx);
    }

    /// <summary>
    /// Removes the regular from the triggered list, re-adds it only if its current gain and mute
    /// satisfy the trigger, then publishes whether any regular is triggered.
    /// </summary>
    private void UpdateTriggerStatus(int regular)
    {
      bool newStatus = false;

      lock (m_lock)
      {
        m_triggeredRegulars.Remove(regular);

        if (m_gainValues.ContainsKey(regular)
          && m_muteStates.ContainsKey(regular))
        {
          double gain = m_gainValues[regular];
          bool mute = m_muteStates[regular];

          // Example with a trigger of -50 in above mode: unmuted gain -40 triggers and -60 does
          // not, and a muted fader never triggers unless mute is ignored. In below mode, unmuted
          // -60 triggers and a muted fader always triggers.
          if (m_ignoreMute || !mute)
          {
            if ((m_triggerGainAbove && gain >= m_triggerGainValue) || (!m_triggerGainAbove && gain < m_triggerGainValue))
            {
              m_triggeredRegulars.Add(regular);
            }
          }
          else if (!m_ignoreMute && !m_triggerGainAbove)
          {
            // muted, so treated as below the trigger gain
            m_triggeredRegulars.Add(regular);
          }
        }

        newStatus = m_triggeredRegulars.Count > 0;
      }

      // The status is published after the lock is released.
      SetCurrentStatus(newStatus ? BoolValueEventArgs.True : BoolValueEventArgs.False);
    }


    /// <summary>
    /// Specialized logical config from Actions/MetaActions
    /// </summary>
    /// <param name="regularity"></param>
    /// <param name="regular"></param>
    /// <param name="triggerGainValue"></param>
    /// <param name="triggerGainAbove"></param>
    protected void SetConfiguration(AssignerRegularity regularity, int regular, double triggerGainValue, bool triggerGainAbove)
    {
      // The fields are written before UpdateIfAllowed because Update reads m_regularity and
      // m_regular.
      m_triggerGainValue = triggerGainValue;
      m_triggerGainAbove = triggerGainAbove;

      m_regular = regular;
      m_regularity = regularity;

      UpdateIfAllowed();
    }

    #endregion

    #region Overrides

    /// <summary>
    /// CFG file load
    /// </summary>
    /// <param name="memento"></param>
    /// <param name="owner"></param>
    public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
    {
      // base class will handle: 
      base.ConfigureFromMemento(memento, owner);

      // Now handle our state
      FaderEventSourceHostMemento mem = memento as FaderEventSourceHostMemento;

      if (mem != null)
      {
        // The fader index and ignore flags are set before SetConfiguration so the rebuild it
        // requests uses them.
        m_faderIndex = mem.FaderIndex;
        m_ignoreMute = mem.IgnoreMute;
        m_ignoreRegular = mem.IgnoreRegular;

        SetConfiguration(mem.Regularity, mem.Regular, mem.TriggerGainValue, mem.TriggerGainAbove);
      }
    }

    /// <summary>
    /// Profile/Actions/Copy/Paste Load
    /// </summary>
    /// <param name="args"></param>
    /// <param name="owner"></param>
    public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
    {
      // base class will handle: 
      base.ConfigureFromEventArgs(args, owner);

      // Now handle our state
      FaderEventSourceSettingsValueEventArgs ea = args as FaderEventSourceSettingsValueEventArgs;

      // Args of another type leave this host's own settings unchanged.
      if (ea != null)
      {
        m_faderIndex = ea.FaderIndex;
        m_ignoreMute = ea.IgnoreMute;
        m_ignoreRegular = ea.IgnoreRegular;

        SetConfiguration(ea.Regularity, ea.Regular, ea.TriggerGainValue, ea.TriggerGainAbove);
      }
    }

    /// <summary>
    /// CFG file save
    /// </summary>
    /// <returns></returns>
    public override EventModuleHostMemento CreateMemento()
    {
      // The memento records the current trigger value, which may have been clamped, and the
      // regularity as left by the last Update.
      return new FaderEventSourceHostMemento(m_eventRoutingId, m_parentRoutingId,
        m_regularity, m_regular,
        m_ignoreRegular, m_faderIndex, m_ignoreMute, m_triggerGainValue, m_triggerGainAbove, SourceStatusIsIgnored);
    }

    /// <summary>
    /// Profile/Actions/Copy/Paste/Drag/Drop Save
    /// </summary>
    /// <returns></returns>
    public override EventModuleSettingsValueEventArgs CollateEventArgs()
    {
      // Unlike the memento, the event args also carry the enabled flag and the current status.
      return new FaderEventSourceSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId,
        IsEnabled, CurrentStatusBool,
        m_regularity, m_regular, m_ignoreRegular, m_faderIndex, m_ignoreMute, m_triggerGainValue, m_triggerGainAbove, SourceStatusIsIgnored);
    }
    #endregion



    #region ProtoBuf serialization class
    [Serializable]
    [ProtoContract]
    public class FaderEventSourceHostMemento : EventSourceHostMemento
    {
      /// <summary>
      /// ProtoMember tags identify the fields in stored data, so these numbers must stay fixed for
      /// saved configurations to load.
      /// </summary>
      [ProtoMember(1)] private readonly AssignerRegularity m_regularity;
      [ProtoMember(2)] private readonly int m_regular;
      [ProtoMember(3)] private readonly bool m_ignoreRegular;
      [ProtoMember(4)] private readonly int m_faderIndex;
      [ProtoMember(5)] private readonly bool m_ignoreMute;
      [ProtoMember(6)] private readonly double m_triggerGainValue;
      [ProtoMember(7)] private readonly bool m_triggerGainAbove;

      /// <summary>
      /// Parameterless constructor used when deserializing.
      /// </summary>
      public FaderEventSourceHostMemento() { }

      public FaderEventSourceHostMemento(int eventRoutingId, int parentRoutingId, AssignerRegularity regularity, int regular, bool ignoreRegular, int faderIndex, bool ignoreMute,
        double triggerGainValue, bool triggerGainAbove, bool sourceStatusIsIgnored)
        : base(eventRoutingId, parentRoutingId, sourceStatusIsIgnored, false, false)
      {
        m_regularity = regularity;
        m_regular = regular;
        m_ignoreRegular = ignoreRegular;
        m_faderIndex = faderIndex;
        m_ignoreMute = ignoreMute;
        m_triggerGainValue = triggerGainValue;
        m_triggerGainAbove = triggerGainAbove;
      }

      public AssignerRegularity Regularity => m_regularity;

      public int Regular => m_regular;

      public bool IgnoreRegular => m_ignoreRegular;

      public int FaderIndex => m_faderIndex;

      public bool IgnoreMute => m_ignoreMute;

      public double TriggerGainValue => m_triggerGainValue;

      public bool TriggerGainAbove => m_triggerGainAbove;
    }

    #endregion
  }
}
