/*
 * Read-only function that shows a list of strings and derives from AssignerFunction rather than
 * DisableableAssignerFunction. The name-based constructor builds a FunctionId and delegates to the
 * FunctionId constructor, so both paths add legends in the same way. Input is ignored, and
 * SendValue wraps a list and sends it to the displays.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class ReadonlyStringListAssignerFunction : AssignerFunction
  {
    public ReadonlyStringListAssignerFunction(FunctionId functionId, StringListValueEventArgs initialValue = null, string[] legends = null)
      : base(functionId, DisplayAs.ReadOnlyStringList, initialValue, InputValidity.NoInput, OutputValidity.Valid, DisplayUnits.None, LedColourType.None, true)
    {
      if (legends != null)
      {
        AddLegends(legends);
      }
    }

    public ReadonlyStringListAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, StringListValueEventArgs initialValue = null, string[] legends = null)
      : this(new FunctionId(name, regularity, regular, index), initialValue, legends)
    {
    }

    /// <summary>
    /// Discards input; the function is built with InputValidity.NoInput.
    /// </summary>
    protected internal override void Input(ValueEventArgs e)
    {
    }

    public void SendValue(List<string> newStringList)
    {
      SendToDisplays(new StringListValueEventArgs(newStringList));
    }
  }
}
