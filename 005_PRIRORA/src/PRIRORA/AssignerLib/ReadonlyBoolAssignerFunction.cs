/*
 * Display-only boolean function: input is marked invalid, any input that still arrives fails an
 * assertion, and SendValue pushes one of two shared BoolValueEventArgs instances to displays.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerLib
{
  public class ReadonlyBoolAssignerFunction : DisableableAssignerFunction
  {

    public ReadonlyBoolAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      BoolValueEventArgs initialValue,
      string[] legends = null) : base(
      name,
      regularity,
      regular,
      index,
      DisplayAs.ReadonlyBool,
      initialValue,
      InputValidity.InputInvalid)
    {
      if (legends != null)
      {
        AddLegends(legends);
      }
    }

    protected internal override void Input(ValueEventArgs e)
    {
      PriroraAssert.Assert(false, "ReadonlyBoolAssignerFunction received unexpected input.");
    }

    public void SendValue(bool state)
    {
      // Reuses the static True and False instances instead of building args on every send.
      SendToDisplays(state ? BoolValueEventArgs.True : BoolValueEventArgs.False);
    }
  }
}
