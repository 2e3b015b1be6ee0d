using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  /// <summary>
  /// Lights only when every contributing child switch matches its desired state, or is lit when no
  /// desired states are given.
  /// </summary>
  public class AndSwitchFunction : CombineSwitchesFunction
  {
    private readonly bool m_switchesShareInputWhenActive;
    private readonly bool m_lockSwitchesWhenCombinedInactive;

    private bool m_combinedActive = false;

    public AndSwitchFunction( string name, AssignerRegularity regularity, int regular, int index,
      string[] legends, IReadOnlyList<NetworkFunctionId> functionIdsToCombine,
      bool switchesShareInputWhenActive = false, bool lockSwitchesWhenCombinedInactive = false, bool outputAlwaysValid = false,
      LedColourType baseColour = LedColourType.Red, bool[] desiredStates = null, bool[] switchContributesToCombinedState = null )
      : base( name, regularity, regular, index, legends, functionIdsToCombine, outputAlwaysValid, baseColour, desiredStates, switchContributesToCombinedState )
    {
      m_switchesShareInputWhenActive = switchesShareInputWhenActive;
      m_lockSwitchesWhenCombinedInactive = lockSwitchesWhenCombinedInactive;
      DoInitialUpdate();
    }

    /// <summary>
    /// As above, with the base colour given before the output validity, as the screen page menus (003) and the
    /// front panel's special functions (088) give them.
    /// </summary>
    public AndSwitchFunction( string name, AssignerRegularity regularity, int regular, int index,
      string[] legends, IReadOnlyList<NetworkFunctionId> functionIdsToCombine,
      bool switchesShareInputWhenActive, bool lockSwitchesWhenCombinedInactive, LedColourType baseColour, bool outputAlwaysValid,
      bool[] desiredStates = null, bool[] switchContributesToCombinedState = null )
      : this( name, regularity, regular, index, legends, functionIdsToCombine, switchesShareInputWhenActive, lockSwitchesWhenCombinedInactive,
        outputAlwaysValid, baseColour, desiredStates, switchContributesToCombinedState )
    {
    }

    /// <summary>
    /// A combined switch at regular and index 0 of a regularity (or at a regular given), with its legends and the
    /// functions it combines under the names the main screen's selection groups (026) give them.
    /// </summary>
    public AndSwitchFunction( string name, AssignerRegularity regularity, string[] acsFunctions, IReadOnlyList<NetworkFunctionId> functions )
      : this( name, regularity, 0, 0, acsFunctions, functions )
    {
    }

    public AndSwitchFunction( string name, AssignerRegularity regularity, int regular, string[] acsFunctions, IReadOnlyList<NetworkFunctionId> functions )
      : this( name, regularity, regular, 0, acsFunctions, functions )
    {
    }

    /// <summary>
    /// A combined switch at a position (xPos, yPos: its regular and index) whose legends are shown while it is off,
    /// with its base colour, as the main screen's function panel groups (026) name them.
    /// </summary>
    public AndSwitchFunction( string name, AssignerRegularity regularity, int xPos, int yPos, string[] offFeedbackNames,
      IReadOnlyList<NetworkFunctionId> functions, LedColourType defaultColour )
      : this( name, regularity, xPos, yPos, offFeedbackNames, functions, baseColour: defaultColour )
    {
    }


    protected override void ControlDisplayed() // a child control has indicated its state has changed
    {
      // Before DoInitialUpdate the child array may still be filling, so child notifications are
      // ignored.
      if ( m_initComplete )
      {
        bool on = true; // assume true

        for ( int i = 0; i < m_switchControls.Length; ++i )
        {
          if ( SwitchContributesToCombinedState( i ) )
          {
            bool switchOn = false;

            var control = m_switchControls[i];
            // A child without valid output or display data counts as off, which turns the combined
            // result off.
            if ( control.PrepareData != null && control.PrepareData.OutputValid == OutputValidity.Valid_SystemFunctionDependent &&
              control.DisplayData != null )
            {
              bool controlOn = control.DisplayData.LedStatus != LedStatus.Off;
              switchOn = m_desiredStates == null ? controlOn : controlOn == m_desiredStates[i];
            }

            if ( !switchOn ) // generate combined Off if any functional switch is off
            {
              on = false;
              break; // one Off is enough to make the result Off
            }
          }
        }

        SendToDisplays( on ? LedValueEventArgs.On : LedValueEventArgs.Off );
        // Recorded after sending; Input reads it to decide whether KeyDown is swapped for a null
        // event.
        m_combinedActive = on;
      }
    }

    protected internal override void Input( ValueEventArgs e )
    {
      var switchEvent = e as SwitchValueEventArgs;

      if ( switchEvent != null )
      {
        // If the sharing and locking flags are both false, KeyDown and every other event are
        // relayed unchanged to all children.
        var relayedEvent = ( m_switchesShareInputWhenActive || ( m_lockSwitchesWhenCombinedInactive && !m_combinedActive ) ) &&
          switchEvent.SwitchValue == SwitchEventType.KeyDown ?
          // Don't relay Down when sharing inputs amongst functions, or if the surface shares inputs and the
          // function is inactive. If relayed this would cause one function to turn on all the others.
          // Instead, relay a "null" event which will reset the function at the end of its overtype cycle
          // without any other side effects. (Relaying Up, only, wouldn't reset functions that are already
          // in the middle of an overtype cycle.)
          new SwitchValueEventArgs( SwitchEventType.NullEvent, switchEvent.SurfaceId ) : switchEvent;

        foreach ( var assignerControl in m_switchControls )
        {
          assignerControl.SendValueToFunction( relayedEvent );
        }
      }
      else
      {
        s_trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0,
          "Received invalid input of type {0}", e.GetType() );
      }
    }
  }
}
