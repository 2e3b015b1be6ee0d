/*
 * Display-only nullable integer: the initial value and each SendValue are wrapped in
 * NullableIntValueEventArgs, so null is sent to displays as a value rather than skipped or
 * replaced. Input is invalid and ignored.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class ReadonlyNullableIntAssignerFunction : DisableableAssignerFunction
  {
    public ReadonlyNullableIntAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      int? initialValue,
      LedColourType baseColour = LedColourType.Normal) : base(
      name,
      regularity,
      regular,
      index,
      DisplayAs.NullableIntReadonly,
      new NullableIntValueEventArgs(initialValue),
      InputValidity.InputInvalid,
      OutputValidity.OutputValid,
      DisplayUnits.None,
      baseColour)
    {
    }

    protected internal override void Input(ValueEventArgs e)
    {
    }

    public void SendValue(int? newValue)
    {
      SendToDisplays(new NullableIntValueEventArgs(newValue));
    }
  }
}
