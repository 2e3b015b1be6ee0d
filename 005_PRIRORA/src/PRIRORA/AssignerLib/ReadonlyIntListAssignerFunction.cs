/*
 * Display-only list of integers: a null list, whether at construction or in SendValue, is replaced
 * by one shared empty IntListValueEventArgs, so this class never sends null to displays. Input is
 * marked invalid and ignored.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class ReadonlyIntListAssignerFunction : DisableableAssignerFunction
  {
    /// <summary>
    /// Shared by every instance, so the list inside has to stay empty, since all null sends reuse
    /// it.
    /// </summary>
    private static readonly IntListValueEventArgs EmptyIntList = new IntListValueEventArgs(new List<int>());
    public ReadonlyIntListAssignerFunction(
      string name, 
      AssignerRegularity regularity, 
      int regular,
      int index,
      List<int> initialValue,
      LedColourType baseColour = LedColourType.Normal,
      string[] legends = null) : base(
      name,
      regularity,
      regular,
      index,
      DisplayAs.IntListReadonly,
      initialValue != null
        ? new IntListValueEventArgs(initialValue)
        : EmptyIntList,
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

    protected internal override void Input(ValueEventArgs e)
    {
    }

    public void SendValue(List<int> newValue)
    {
      SendToDisplays(newValue != null ? new IntListValueEventArgs(newValue) : EmptyIntList);
    }
  }
}
