/*
 * Display-only integer function: it starts with the given value and base colour, marks input
 * invalid and output valid, ignores input, and sends new values through SendValue, each wrapped in
 * a new IntValueEventArgs.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class ReadonlyIntAssignerFunction : DisableableAssignerFunction
  {

    public ReadonlyIntAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      int initialValue,
      LedColourType baseColour = LedColourType.Normal,
      string[] legends = null) : base(
      name,
      regularity,
      regular,
      index,
      DisplayAs.SimpleInt,
      new IntValueEventArgs(initialValue),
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
    /// Inputs are discarded; the shown value changes only through SendValue.
    /// </summary>
    protected internal override void Input(ValueEventArgs e)
    {
    }

    public void SendValue(int newValue)
    {
      SendToDisplays(new IntValueEventArgs(newValue));
    }
  }
}
