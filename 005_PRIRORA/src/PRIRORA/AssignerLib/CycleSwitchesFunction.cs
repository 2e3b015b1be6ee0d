/*
 * Makes one button step through several functions in turn. Each surface KeyDown finds the last
 * valid child whose LED is on and presses the next one, wrapping from the last child back to the
 * first. The button's own LED follows the key and stays lit while the key is held. Output is
 * always valid, and the combined display is not derived from the children.
 */
using System.Linq;

using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class CycleSwitchesFunction : CombineSwitchesFunction
  {
    public CycleSwitchesFunction( string name, AssignerRegularity regularity, int regular, int index,
      string[] legends, NetworkFunctionId[] functionIdsToCycle, LedColourType baseColour = LedColourType.Red )
      : base( name, regularity, regular, index, legends, functionIdsToCycle, true, baseColour )
    {
      DoInitialUpdate();
    }

    /// <summary>
    /// Left empty because this button's LED follows the key, not the children.
    /// </summary>
    protected override void ControlDisplayed() // a child control has indicated its state has changed
    {
    }

    protected internal override void Input( ValueEventArgs e )
    {
      var switchEvent = e as SwitchValueEventArgs;

      if ( switchEvent != null )
      {
        // a KeyDown from the surface starts the next function in the cycle
        if ( switchEvent.SwitchValue == SwitchEventType.KeyDown ) // KeyDown from the surface
        {
          SendToDisplays( LedValueEventArgs.On );

          int controlToStart = 0;
          for ( int i = 0; i < m_switchControls.Length; ++i )
          {
            var control = m_switchControls.GetValue( i ) as HelperControl;

            if ( control != null && control.PrepareData != null && control.PrepareData.OutputValid == OutputValidity.Valid_SystemFunctionDependent &&
              control.DisplayData != null && control.DisplayData.LedStatus == LedStatus.On )
            {
              // Later matches overwrite earlier ones. With children 0 and 2 of three on, child 2
              // wins and (2+1)%3 gives 0. With none on, child 0 starts.
              controlToStart = (i + 1) % m_switchControls.Length;
            }
          }

          var wrapperToStart = m_switchControls.GetValue( controlToStart ) as HelperControl;
          if ( wrapperToStart != null )
          {
            wrapperToStart.SendValueToFunction( new SwitchValueEventArgs( SwitchEventType.KeyDown, switchEvent.SurfaceId ) );
            wrapperToStart.SendValueToFunction( new SwitchValueEventArgs( SwitchEventType.KeyUp, switchEvent.SurfaceId ) );
          }
        }

        if ( switchEvent.SwitchValue == SwitchEventType.KeyUp ) // KeyUp from the surface
        {
          SendToDisplays( LedValueEventArgs.Off );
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
