/*
 * Combines several network functions into one LED button. The constructor builds one HelperControl
 * per combined function id and assigns it to that function, so each child's Prepare and Display
 * calls come back into ControlPrepared and ControlDisplayed here. ControlPrepared folds the
 * children's validity into this function's input and output validity, while subclasses decide the
 * combined LED state and route surface input through the helpers. Subclass constructors must call
 * DoInitialUpdate after setting their own fields, because both callbacks do nothing until
 * m_initComplete is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
  public abstract class CombineSwitchesFunction : AssignerFunction
  {
    protected readonly HelperControl[] m_switchControls;
    /// <summary>
    /// One entry per child when set; a child counts as on only when its LED on/off state equals its
    /// entry, so a false entry inverts that child.
    /// </summary>
    protected readonly bool[] m_desiredStates;
    protected bool m_initComplete = false;
    protected readonly bool m_outputAlwaysValid;
    /// <summary>
    /// Null means every switch counts toward the combined state.
    /// </summary>
    private readonly bool[] m_switchContributesToCombinedState;


    #region Constructors

    /// <summary>
    /// Starts as an LED group showing Off with invalid input, and with valid output only when
    /// outputAlwaysValid is set. An array of the wrong length fails an assertion and is not stored,
    /// leaving the default behaviour.
    /// </summary>
    protected CombineSwitchesFunction( string name, AssignerRegularity regularity, int regular, int index,
      string[] legends, IReadOnlyList<NetworkFunctionId> functionIdsToCombine,
      bool outputAlwaysValid, LedColourType baseColour = LedColourType.Red, bool[] desiredStates = null, bool[] switchContributesToCombinedState = null )
      : base( name, regularity, regular, index, DisplayAs.LedGroup, LedValueEventArgs.Off,
      InputValidity.Invalid, outputAlwaysValid ? OutputValidity.Valid_SystemFunctionDependent : OutputValidity.Invalid, 
      DisplayUnits.OneBased, baseColour )
    {
      if ( desiredStates != null )
      {
        if ( desiredStates.Length == functionIdsToCombine.Count )
        {
          m_desiredStates = desiredStates;
        }
        else
        {
          PriroraAssert.Assert( false, "CombinedSwitchesFunction " + name + " given invalid desiredStates" );
        }
      }

      if ( switchContributesToCombinedState != null )
      {
        if ( switchContributesToCombinedState.Length == functionIdsToCombine.Count )
        {
          // With every entry false, no child would be consulted and the combined state could not
          // change.
          PriroraAssert.Assert( switchContributesToCombinedState.Any( s => s ), "At least one switch must contribute to the combined state" );
          m_switchContributesToCombinedState = switchContributesToCombinedState;
        }
        else
        {
          PriroraAssert.Assert( false, "CombinedSwitchesFunction " + name + " given invalid switchContributesToCombinedState" );
        }
      }

      m_outputAlwaysValid = outputAlwaysValid;

      AddLegends( legends );


      int numberOfSwitches = functionIdsToCombine.Count;
      m_switchControls = new HelperControl[numberOfSwitches];

      for ( int sw = 0; sw < numberOfSwitches; ++sw )
      {
        var id = functionIdsToCombine[sw];
        m_switchControls[sw] = new HelperControl( id, this );

        // Callbacks that arrive before DoInitialUpdate are stored on the helper but ignored by the
        // parent until then.
        Assigner.TheAssigner.AssignById( m_switchControls[sw].Id, AssignerControlLocation.PhysicalLedButton,
          id, id.Location );
      }
    }

    #endregion

    #region AssignerFunction overrides

    protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource( "CombineSwitchesFunction" );

    protected bool SwitchContributesToCombinedState( int switchIndex )
    {
      return m_switchContributesToCombinedState == null ? true : m_switchContributesToCombinedState[switchIndex];
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Sets the flag first so that both callbacks act, then derives validity and the combined
    /// display from whatever child data has already arrived.
    /// </summary>
    protected void DoInitialUpdate()
    {
      m_initComplete = true;
      ControlPrepared();
      ControlDisplayed();
    }

    /// <summary>
    /// True only when every child reports valid input; an empty child list gives true, because All
    /// over no elements is true.
    /// </summary>
    protected virtual bool CombinedInputValid()
    {
      return m_switchControls.All( c => c.PrepareData != null && c.PrepareData.InputValid == InputValidity.Valid_SystemFunctionDependent );
    }


    protected abstract void ControlDisplayed(); // a child control has indicated its state has changed

    protected void ControlPrepared() // a child control has had an input assigned
    {
      if ( m_initComplete )
      {
        // Have all of the child functions got input? If so pass this up as this function's input validity
        bool inputValid = CombinedInputValid();

        // And all children outputs must be valid to register this function's output as valid
        bool controlsOutputAreAllValid = m_switchControls.All( c => c.PrepareData != null && c.PrepareData.OutputValid == OutputValidity.Valid_SystemFunctionDependent );

        SetInputValidity( inputValid ? InputValidity.Valid_SystemFunctionDependent : InputValidity.Invalid, true );
        SetOutputValidity( m_outputAlwaysValid || controlsOutputAreAllValid ? OutputValidity.Valid_SystemFunctionDependent : OutputValidity.Invalid, true );

        // Refresh the combined display when any child output is invalid
        if ( !controlsOutputAreAllValid )
        {
          // When a child's output is invalid, the display is recomputed here, since the And and Or
          // subclasses count such a child as not on.
          ControlDisplayed();
        }
      }
    }

    #endregion

    #region Inner classes

    /// <summary>
    /// Each helper caches its child's last prepare and LED data for the parent to read and relays
    /// surface events to that child.
    /// </summary>
    protected class HelperControl : AssignerControl
    {
      private readonly CombineSwitchesFunction m_parentFunction;

      public PrepareEventArgs PrepareData { get; private set; }
      public LedValueEventArgs DisplayData { get; private set; }

      /// <summary>
      /// The id combines this function's name, regularity, regular and index with the child's name,
      /// but takes its regularity, regular and index from the child.
      /// </summary>
      public HelperControl( FunctionId functionId, CombineSwitchesFunction parentFunction )
        : base( new ControlId( parentFunction.Id.Name + parentFunction.Id.Regularity + parentFunction.Id.Regular + "." +
          parentFunction.Id.Index + "." + functionId.Name + ".LogicalOperatorHelperControl", functionId.Regularity,
          functionId.Regular, functionId.Index ) )
      {
        m_parentFunction = parentFunction;
      }

      public override void Prepare( PrepareEventArgs e )
      {
        PrepareData = e;
        m_parentFunction.ControlPrepared();
      }

      public override void Display( ValueEventArgs e )
      {
        // A non-LED value sets DisplayData to null, which the parent treats as the child being
        // off.
        DisplayData = e as LedValueEventArgs;
        if ( DisplayData != null )
        {
          m_parentFunction.ControlDisplayed();
        }
        else
        {
          s_trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0,
            "control {0} called with value of type {1}.", Id, e == null ? "null" : e.GetType().ToString() );
        }
      }

      public void SendValueToFunction( SwitchValueEventArgs switchValue )
      {
        Send( switchValue );
      }
    }

    #endregion
  }
}
