/*
 * Display-only LED function shown as a switch: input is invalid and ignored, output is valid, and
 * the LED changes only through SendLedStatusToDisplays, which converts an LedStatus with
 * ToLedValueEventArgs, or SendLedValueToDisplays, which passes a ready LedValueEventArgs straight
 * on. All six constructors funnel into the one taking a FunctionId and an LedValueEventArgs;
 * name-based ones build the FunctionId, and status-based ones convert the status first.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class ReadonlyLedAssignerFunction : DisableableAssignerFunction
  {

    #region Constructors
    public ReadonlyLedAssignerFunction(
      FunctionId functionId,
      LedValueEventArgs initialValue,
      string[] legends = null,
      LedColourType baseColour = LedColourType.Normal)
      : base(
        functionId,
        DisplayAs.Switch,
        initialValue,
        InputValidity.InputInvalid,
        OutputValidity.OutputValid,
        DisplayUnits.None,
        baseColour)
    {
      if (legends != null)
      {
        AddLegends(legends);
      }
    }

    /// <summary>
    /// Converts the status, Off by default, and forwards it to the args-based constructor.
    /// </summary>
    public ReadonlyLedAssignerFunction(
      FunctionId functionId,
      LedStatus initialValue = LedStatus.Off,
      string[] legends = null,
      LedColourType baseColour = LedColourType.Normal)
      : this(functionId, initialValue.ToLedValueEventArgs(), legends, baseColour)
    {
    }

    public ReadonlyLedAssignerFunction(
      string name,
      AssignerRegularity regularity, 
      int regular, 
      int index, 
      LedValueEventArgs initialValue,
      string[] legends = null,
      LedColourType baseColour = LedColourType.Normal) : 
      this(
        new FunctionId(name, regularity, regular, index),
        initialValue,
        legends,
        baseColour)
    {
    }

    /// <summary>
    /// Name-based status overload; the two short constructors below resolve here, giving 0 for the
    /// index, and for the regular too in the colour overload.
    /// </summary>
    public ReadonlyLedAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      LedStatus initialValue = LedStatus.Off,
      string[] legends = null,
      LedColourType baseColour = LedColourType.Normal) : this(
        new FunctionId(name, regularity, regular, index),
        initialValue,
        legends,
        baseColour)
    {
    }

    /// <summary>
    /// Index 0, starting off (the graphics assigner's, 092, strip and bay LEDs).
    /// </summary>
    public ReadonlyLedAssignerFunction(string name, AssignerRegularity regularity, int regular)
      : this(name, regularity, regular, 0)
    {
    }

    /// <summary>
    /// Regular and index 0, showing the given status in the given colour (167's default time-of-day function).
    /// </summary>
    public ReadonlyLedAssignerFunction(string name, AssignerRegularity regularity, LedStatus ledStatus, LedColourType ledColourType)
      : this(name, regularity, 0, 0, ledStatus, null, ledColourType)
    {
    }
    #endregion Constructors

    #region Methods
    /// <summary>
    /// Ignored, since the shared constructor declares input invalid.
    /// </summary>
    protected internal override void Input(ValueEventArgs e)
    {
    }

    /// <summary>
    /// Same as SendLedValueToDisplays after converting the status.
    /// </summary>
    public void SendLedStatusToDisplays(LedStatus ledStatus)
    {
      SendToDisplays(ledStatus.ToLedValueEventArgs());
    }

    /// <summary>
    /// Passes the caller's args object to displays as it is.
    /// </summary>
    public void SendLedValueToDisplays(LedValueEventArgs ledValue)
    {
      SendToDisplays(ledValue);
    }

    #endregion Methods
  }
}
