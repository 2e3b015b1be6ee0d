/*
 * Display-only list of regularities: derived straight from AssignerFunction, it is built with
 * input invalid, ignores input, and publishes each new list through SendValue, wrapped in
 * RegularityListValueEventArgs. The name-based constructor builds a FunctionId and forwards to the
 * FunctionId one, which adds legends only when they are given.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class ReadonlyRegularityListFunction : AssignerFunction
  {
    public ReadonlyRegularityListFunction(
      FunctionId functionId,
      RegularityListValueEventArgs initialValue = null,
      string[] legends = null): base(
        functionId,
        DisplayAs.RegularityList,
        initialValue,
        InputValidity.InputInvalid)
    {
      if (legends != null)
      {
        AddLegends(legends);
      }
    }

    public ReadonlyRegularityListFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      RegularityListValueEventArgs initialValue = null,
      string[] legends = null) : this(
      new FunctionId(name, regularity, regular, index),
      initialValue,
      legends)
    {
    }

    protected internal override void Input(ValueEventArgs e)
    {
    }

    public void SendValue(List<AssignerRegularity> newRegularityList)
    {
      SendToDisplays(new RegularityListValueEventArgs(newRegularityList));
    }
  }
}
