/*
 * Combines several functions into one button that is lit when any contributing child is on, or in
 * its desired state. Surface input reaches the children according to SwitchInputBehaviour. Input
 * validity follows either the first child alone or every child, depending on that behaviour. The
 * combined state is cached in m_combinedActive, so Input can drop or redirect presses while the
 * button is lit.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class OrSwitchFunction : CombineSwitchesFunction
  {
    public enum SwitchInputBehaviour
    {
      /// <summary>
      /// Only the first child receives input, and only its input validity counts.
      /// </summary>
      InputToFirstFunction,
      /// <summary>
      /// Every child receives each event.
      /// </summary>
      InputToAllFunctions,
      // Input to the first function while the combined switch is off; a press while it is on switches every function
      // that is on off (the main screen's insert routes switch, 026).
      TurnsOff,
      // Input only to the last function, the one input active at a time (the main screen's gain or pan page
      // switches, 026).
      OnlyLastInputActiveAtOneTime
    }

    private readonly SwitchInputBehaviour m_switchInputBehaviour;
    /// <summary>
    /// When true, KeyDown and null events are dropped while the combined button is lit.
    /// </summary>
    private readonly bool m_switchesShareInputWhenActive;

    public OrSwitchFunction( string name, AssignerRegularity regularity, int regular, int index,
      string[] legends, IReadOnlyList<NetworkFunctionId> functionIdsToCombine,
      SwitchInputBehaviour switchInputBehaviour = SwitchInputBehaviour.InputToFirstFunction, LedColourType baseColour = LedColourType.Red,
      bool switchesShareInputWhenActive = false, bool outputAlwaysValid = false, bool[] desiredStates = null, bool[] switchContributesToCombinedState = null )
      : base( name, regularity, regular, index, legends, functionIdsToCombine, outputAlwaysValid, baseColour, desiredStates, switchContributesToCombinedState )
    {
      m_switchInputBehaviour = switchInputBehaviour;
      m_switchesShareInputWhenActive = switchesShareInputWhenActive;
      DoInitialUpdate();
    }
    /// <summary>
    /// Updated by ControlDisplayed and stays false until DoInitialUpdate first computes it.
    /// </summary>
    private bool m_combinedActive = false;


    protected override void ControlDisplayed() // a child control has indicated its state has changed
    {
      if ( m_initComplete )
      {
        bool on = false; // assume false

        for ( int i = 0; i < m_switchControls.Length; ++i )
        {
          if ( SwitchContributesToCombinedState( i ) )
          {
            bool switchOn = false;

            var control = m_switchControls[i];
            if ( control.PrepareData != null && control.PrepareData.OutputValid == OutputValidity.Valid_SystemFunctionDependent &&
              control.DisplayData != null )
            {
              bool controlOn = control.DisplayData.LedStatus != LedStatus.Off;
              switchOn = m_desiredStates == null ? controlOn : controlOn == m_desiredStates[i];
            }

            // One matching child is enough. With desiredStates {true,false}, either a lit first
            // child or an unlit second child turns the combined button on.
            if ( switchOn )
            {
              on = true;
              break;
            }
          }
        }

        m_combinedActive = on;
        SendToDisplays( on ? LedValueEventArgs.On : LedValueEventArgs.Off );
      }
    }

    protected override bool CombinedInputValid() // from CombineSwitchesFunction base class
    {
      switch ( m_switchInputBehaviour )
      {
        case SwitchInputBehaviour.InputToFirstFunction:
          // An empty child list counts as invalid input here, unlike the base check.
          return m_switchControls.Length == 0 ? false :
            m_switchControls[0].PrepareData != null && m_switchControls[0].PrepareData.InputValid == InputValidity.Valid_SystemFunctionDependent;
        default:
          return base.CombinedInputValid();
      }
    }

    protected internal override void Input( ValueEventArgs e )
    {
      var switchEvent = e as SwitchValueEventArgs;

      if ( switchEvent != null )
      {
        // The drop happens before the behaviour switch, so a TurnsOff button that is lit and
        // shares input still receives its Press.
        if ( m_switchesShareInputWhenActive && (
          switchEvent.SwitchValue == SwitchEventType.KeyDown ||
          switchEvent.SwitchValue == SwitchEventType.NullEvent ) && m_combinedActive )
        {
          // don't relay Down or null events when sharing inputs amongst functions - this causes one function to turn on all the others
        }
        else
        {
          switch ( m_switchInputBehaviour )
          {
            case SwitchInputBehaviour.InputToFirstFunction:
              if ( m_switchControls.Length > 0 ) // do nothing if there are no child functions
              {
                m_switchControls[0].SendValueToFunction( switchEvent );
              }
              break;
            case SwitchInputBehaviour.InputToAllFunctions:
              foreach ( var assignerControl in m_switchControls )
              {
                assignerControl.SendValueToFunction( switchEvent );
              }
              break;
            case SwitchInputBehaviour.TurnsOff:
              if ( m_combinedActive )
              {
                // While lit, only Press acts, and each lit child gets a fresh Press rather than
                // the surface event.
                if ( switchEvent.SwitchValue == SwitchEventType.Press )
                {
                  foreach ( var assignerControl in m_switchControls.Where( control => control.DisplayData != null && control.DisplayData.LedStatus != LedStatus.Off ) )
                  {
                    assignerControl.SendValueToFunction( SwitchValueEventArgs.Press );
                  }
                }
              }
              else if ( m_switchControls.Length > 0 )
              {
                m_switchControls[0].SendValueToFunction( switchEvent );
              }
              break;
            case SwitchInputBehaviour.OnlyLastInputActiveAtOneTime:
              // Only the last child in the id list is driven; the others get no input.
              if ( m_switchControls.Length > 0 )
              {
                m_switchControls[m_switchControls.Length - 1].SendValueToFunction( switchEvent );
              }
              break;
          }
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
