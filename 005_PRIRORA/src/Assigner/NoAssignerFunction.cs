/*
 * Placeholder function under the shared NoFunctionId, marked invalid for both input and output,
 * which drops every input.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace Assigner
{
  internal class NoAssignerFunction : AssignerFunction
  {
    internal NoAssignerFunction() : base(
      CommonFunctionIds.NoFunctionId,
      DisplayAs.IconFromList,
      null,
      InputValidity.InputInvalid,
      OutputValidity.OutputInvalid)
    {
    }

    protected internal override void Input(ValueEventArgs e)
    {
    }

    protected override void CollatePrepareData()
    {
      base.CollatePrepareData();

      // Runs after base collation so the reset acts on the finished prepare data.
      AssignerFunction.ResetTouch(PrepareData);
    }
  }
}
