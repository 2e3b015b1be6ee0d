/*
 * Enum function that only shows values: the constructor marks input invalid after any legends are
 * added, and Input ignores anything that arrives.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class ReadonlyEnumAssignerFunction<TEnum> : EnumAssignerFunction<TEnum> where TEnum : struct
  {

    public ReadonlyEnumAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      TEnum initialValue,
      string[] legends = null)
      : base(name, regularity, regular, index, initialValue)
    {
      if (legends != null)
      {
        AddLegends(legends);
      }

      // Needed here because the base constructor passes no validity and so leaves input valid.
      SetInputValidity(InputValidity.InputInvalid);
    }

    protected internal override void Input(ValueEventArgs e)
    {
    }
  }
}
