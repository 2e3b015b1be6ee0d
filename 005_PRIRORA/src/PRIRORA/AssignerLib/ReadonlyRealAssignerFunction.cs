/*
 * Display-only real value built on RealAssignerFunction: it fixes input invalid, passes the
 * minimum and maximum, and gives NaN for the two further numeric arguments and false for the last.
 * SendValue wraps each value in RealValueEventArgs.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class ReadonlyRealAssignerFunction : RealAssignerFunction
  {
    public ReadonlyRealAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      DisplayAs displayAs,
      double initialValue,
      double minValue,
      double maxValue,
      string[] legends = null) : base(
      name,
      regularity,
      regular,
      index,
      displayAs,
      initialValue,
      minValue,
      maxValue,
      double.NaN, 
      double.NaN,
      InputValidity.InputInvalid,
      DisplayUnits.None,
      LedColourType.Normal,
      false)
    {
      if (legends != null)
      {
        AddLegends(legends);
      }
    }

    protected internal override void Input(ValueEventArgs e)
    {
    }

    /// <summary>
    /// The value is sent as given; no clamping to the range happens in this method.
    /// </summary>
    public void SendValue(double newValue)
    {
      SendToDisplays(new RealValueEventArgs(newValue));
    }

  }
}
