/*
 * Specialises the fader source for fader-start actions, always passing a -50 trigger and a
 * direction derived from the action to the base configuration. Only regularity, regular, fader
 * index and ignore-mute are persisted; the trigger settings are recomputed on every load, and
 * m_ignoreRegular is never set here. The public SetConfiguration lets callers change the assigned
 * path while skipping the rebuild when nothing changed, and duplication produces settings with no
 * path assigned.
 */
#region Using Statements

using ProtoBuf;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using EventModuleHostMemento = PRIRORA.EventManagement.EventModuleHost.EventModuleHostMemento;

#endregion

namespace EventManagement
{
  /// <summary>
  /// Fader-start variant with a fixed trigger level of -50. The direction is "above" only for
  /// Play.
  /// </summary>
  internal class FaderStartEventSourceHost : FaderEventSourceHost
  {
    /// <summary>
    /// Fixed at construction and consulted on every reconfiguration to pick the trigger direction.
    /// </summary>
    protected FaderStartAction m_faderStartAction;

    public FaderStartEventSourceHost(int eventRoutingId, int parentRoutingId, SeverityTraceSource traceSource,
      FaderStartAction faderStartAction)
      : base(eventRoutingId, parentRoutingId, traceSource, -50, faderStartAction == FaderStartAction.Play)
    {
      m_faderStartAction = faderStartAction;
    }

    protected override string DebugTracableTypeName => "FaderStartEventSourceHost";

    public void SetConfiguration(AssignerRegularity regularity, int regular)
    {
      // A rebuild is requested only on a real change; calling twice with the same regularity and
      // regular leaves the existing controls in place.
      if (m_regularity != regularity || m_regular != regular)
      {
        SetConfiguration(regularity, regular, -50, m_faderStartAction == FaderStartAction.Play);
      }
    }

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
      FaderStartEventSourceHostMemento mem = memento as FaderStartEventSourceHostMemento;

      // The base override cannot cast this memento type, which derives only from
      // EventSourceHostMemento, so the fader fields are applied here.
      if (mem != null)
      {
        // Set before SetConfiguration because the rebuild reads them; the rebuild always runs, so a
        // new fader index applies even when regularity and regular are unchanged.
        m_faderIndex = mem.FaderIndex;
        m_ignoreMute = mem.IgnoreMute;

        // Passing -50 again resets any threshold that a gain travel clamp had changed.
        SetConfiguration(mem.Regularity, mem.Regular, -50, m_faderStartAction == FaderStartAction.Play);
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
      FaderStartEventSourceSettingsValueEventArgs ea = args as FaderStartEventSourceSettingsValueEventArgs;

      if (ea != null)
      {
        m_faderIndex = ea.FaderIndex;
        m_ignoreMute = ea.IgnoreMute;

        SetConfiguration(ea.Regularity, ea.Regular, -50, m_faderStartAction == FaderStartAction.Play);
      }
    }

    /// <summary>
    /// CFG file save
    /// </summary>
    /// <returns></returns>
    public override EventModuleHostMemento CreateMemento()
    {
      // The trigger value and direction are not stored, because the action and the fixed level
      // determine them.
      return new FaderStartEventSourceHostMemento(m_eventRoutingId, m_parentRoutingId,
        m_regularity, m_regular,
        m_faderIndex, m_ignoreMute, SourceStatusIsIgnored);
    }

    /// <summary>
    /// Profile/Actions/Copy/Paste Save
    /// </summary>
    /// <returns></returns>
    public override EventModuleSettingsValueEventArgs CollateEventArgs()
    {
      return new FaderStartEventSourceSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId,
        IsEnabled, CurrentStatusBool,
        m_regularity, m_regular, m_faderIndex, m_ignoreMute, SourceStatusIsIgnored);
    }

    /// <summary>
    /// Profile/Actions/Drag/Drop Save
    /// </summary>
    /// <returns></returns>
    public override EventModuleSettingsValueEventArgs CollateEventArgsForDuplication()
    {
      // A duplicate keeps the ignore-mute flag but starts with a Null regularity, regular 0 and
      // fader index 0, so Update assigns no controls until it is configured.
      return new FaderStartEventSourceSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId,
        IsEnabled, CurrentStatusBool,
        AssignerRegularity.Null, 0, 0, m_ignoreMute, SourceStatusIsIgnored);
    }

    #endregion

    #region ProtoBuf serialization class

    [System.Serializable]
    [ProtoContract]
    public class FaderStartEventSourceHostMemento : EventSourceHostMemento
    {
      /// <summary>
      /// These tags must stay fixed for stored configurations to load.
      /// </summary>
      [ProtoMember(1)] private readonly AssignerRegularity m_regularity;
      [ProtoMember(2)] private readonly int m_regular;
      [ProtoMember(3)] private readonly int m_faderIndex;
      [ProtoMember(4)] private readonly bool m_ignoreMute;

      public FaderStartEventSourceHostMemento() { }

      public FaderStartEventSourceHostMemento(int eventRoutingId, int parentRoutingId, AssignerRegularity regularity, int regular,
        int faderIndex, bool ignoreMute, bool sourceStatusIsIgnored)
        : base(eventRoutingId, parentRoutingId, sourceStatusIsIgnored, false, false)
      {
        m_regularity = regularity;
        m_regular = regular;
        m_faderIndex = faderIndex;
        m_ignoreMute = ignoreMute;
      }


      public AssignerRegularity Regularity => m_regularity;

      public int Regular => m_regular;

      public int FaderIndex => m_faderIndex;

      public bool IgnoreMute => m_ignoreMute;
    }

    #endregion
  }
}
