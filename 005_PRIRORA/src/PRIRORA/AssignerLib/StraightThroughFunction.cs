/*
 * Republishes one assigner control as a function of its own, optionally with a different base
 * colour or legends. The control is assigned to some other function, and its Prepare and Display
 * events are copied onto this function's displays. Input sent here is forwarded to the control and
 * then announced through InputForwardedToControl. Prepare data is cached in PrepareData, falling
 * back to a default with invalid input and output until the control prepares.
 */
using System;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.CmdInterp;

namespace PRIRORA.AssignerLib
{
  public class StraightThroughFunction : AssignerFunction
  {
    private readonly EventAssignerControl m_control;
    private readonly LedColourType? m_overrideColour;
    private readonly string[] m_overrideLegends;
    private readonly bool m_preserveBlankLegends;


    #region Constructors

    /// <summary>
    /// The control's prepare, display and reconnect events drive everything this function shows.
    /// </summary>
    public StraightThroughFunction( FunctionId functionId, EventAssignerControl control, LedColourType? overrideColour = null,
      string[] overrideLegends = null, bool preserveBlankLegends = true )
      : base( functionId, DisplayAs.Unrecognised, null, InputValidity.Valid_SystemFunctionDependent, OutputValidity.Invalid,
      DisplayUnits.OneBased, LedColourType.Red, true )
    {
      m_control = control;
      m_overrideColour = overrideColour;
      m_overrideLegends = overrideLegends;
      m_preserveBlankLegends = preserveBlankLegends;

      control.PrepareChanged += new EventHandler<PrepareEventArgs>( ControlPrepared );
      control.DisplayChanged += new EventHandler<ValueEventArgs>( ControlDisplayed );
      control.ProcessDisconnectChanged += new EventHandler( ControlIsReconnecting );
    }

    public StraightThroughFunction( EventAssignerControl control )
      : this( new FunctionId( control.Id.Name, control.Id.Regularity, control.Id.Regular, control.Id.Index ), control )
    {
    }

    public StraightThroughFunction( FunctionId functionId, ControlId controlId, LedColourType? overrideColour = null,
      string[] overrideLegends = null, bool preserveBlankLegends = true )
      : this( functionId, new EventAssignerControl( controlId ), overrideColour, overrideLegends, preserveBlankLegends )
    {
    }

    /// <summary>
    /// Creates a control named after this function with a "_control" suffix and assigns it straight
    /// to the original function, at the base screen by default.
    /// </summary>
    public StraightThroughFunction( FunctionId functionId, FunctionId originalFunctionId, AssignerFunctionLocation originalFunctionLocation = AssignerFunctionLocation.BaseScreen,
      LedColourType? overrideColour = null, string[] overrideLegends = null, bool preserveBlankLegends = true )
      : this( functionId, new EventAssignerControl( functionId.Name + "_control", functionId.Regularity, functionId.Regular, functionId.Index ),
      overrideColour, overrideLegends, preserveBlankLegends )
    {
      AssignToFunction( originalFunctionId, originalFunctionLocation );
    }

    public StraightThroughFunction( FunctionId functionId, NetworkFunctionId originalFunctionId, LedColourType? overrideColour = null,
      string[] overrideLegends = null, bool preserveBlankLegends = true )
      : this( functionId, originalFunctionId, originalFunctionId.Location, overrideColour, overrideLegends, preserveBlankLegends )
    {
    }

    /// <summary>
    /// Regularity, regular and index come from the original function, so only the name differs.
    /// </summary>
    public StraightThroughFunction( string functionName, NetworkFunctionId originalFunctionId, LedColourType? overrideColour = null,
      string[] overrideLegends = null, bool preserveBlankLegends = true )
      : this( new FunctionId( functionName, originalFunctionId.Regularity, originalFunctionId.Regular, originalFunctionId.Index ),
      originalFunctionId, overrideColour, overrideLegends, preserveBlankLegends )
    {
    }

    #endregion

    #region AssignerFunction overloads

    public FunctionId FunctionId // a more meaningful name than "Id"
    {
      get { return Id; }
    }

    public ControlId ControlId // a more meaningful name than "Id"; this returns the control id
    {
      get { return m_control.Id; }
    }

    public void AssignToFunction( FunctionId functionId, AssignerFunctionLocation functionLocation = AssignerFunctionLocation.BaseScreen )
    {
      Assigner.TheAssigner.AssignById( m_control, functionId, functionLocation );
    }

    protected override void CollatePrepareData()
    {
      // Keeps prepare data already received from the control and fills in the default only when
      // nothing has arrived.
      if ( PrepareData == null )
      {
        PrepareData = CollatePrepareData( s_defaultPrepareData );
      }
    }

    private void ControlPrepared( object sender, PrepareEventArgs e )
    {
      PrepareData = CollatePrepareData( e );

      // Display values are not pushed here; they arrive separately through ControlDisplayed.
      PrepareAllControls( PrepareDisplayAction.DontCallDisplay );
    }

    private PrepareEventArgs CollatePrepareData( PrepareEventArgs data )
    {
      // With no overrides, the control's data is returned as it is, without cloning.
      if ( !m_overrideColour.HasValue && m_overrideLegends == null )
      {
        return data;
      }

      PrepareEventArgs preparedata = (PrepareEventArgs)data.Clone();

      if ( m_overrideColour.HasValue )
      {
        preparedata.BaseColour = m_overrideColour.Value;
      }

      if ( m_overrideLegends != null )
      {
        bool applyOverride;
        // With preserveBlankLegends, a blank legend (null, an empty array or an empty first entry)
        // stays blank. For example, {""} stays blank, while {"EQ"} is replaced by the override.
        if ( m_preserveBlankLegends &&
          ( data.Legends == null || data.Legends.Length == 0 || data.Legends[0].Length == 0 ) )
        {
          applyOverride = false;
        }
        else
        {
          applyOverride = true;
        }

        if ( applyOverride )
        {
          preparedata.Legends = m_overrideLegends;
        }
      }

      return preparedata;
    }

    private void ControlDisplayed( object sender, ValueEventArgs e )
    {
      SendToDisplays( e );
    }

    private void ControlIsReconnecting( object sender, EventArgs e )
    {
      // On reconnect, this function's own controls are told of the disconnect, and the last
      // displayed value is cleared without sending anything.
      ProcessDisconnectAllControls();
      ClearLastDisplayedValueWithoutSending();
    }

    protected internal override void Input( ValueEventArgs e )
    {
      // The event fires after the send, so its handlers run once the control has had the input.
      m_control.Send( e );

      InputForwardedToControl?.Invoke( this, EventArgs.Empty );
    }

    public override void Show( string preamble )
    {
      ShowAssignableFunction( preamble );

      // Shows whether the cached data is still the shared default.
      Console.WriteLine( "{0}Cached Prepare data{1}:", preamble,
        PrepareData == s_defaultPrepareData ? " (s_defaultPrepareData)" : string.Empty );
      Console.WriteLine( "{0}  {1}", preamble, PrepareData );
    }

    #endregion

    #region Events

    /// <summary>
    /// Shared by every instance and used uncloned when there are no overrides, so it must not be
    /// modified.
    /// </summary>
    private static readonly PrepareEventArgs s_defaultPrepareData = new PrepareEventArgs
    {
      InputValid = InputValidity.Invalid,
      OutputValid = OutputValidity.Invalid,
    };

    public event EventHandler InputForwardedToControl;

    #endregion
  }
}
