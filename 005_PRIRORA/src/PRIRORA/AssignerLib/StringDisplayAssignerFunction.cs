/*
 * Read-only text function built on AssignerFunction that ignores input. This class adds no way to
 * send a new value, so what it adds to the display is the initial value and the legends given at
 * construction. The name-based constructor builds a FunctionId and delegates.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class StringDisplayAssignerFunction : AssignerFunction
  {
    public StringDisplayAssignerFunction(FunctionId functionId, TextValueEventArgs initialValue = null, string[] legends = null)
      : base(functionId, DisplayAs.ReadOnlyText, initialValue, InputValidity.NoInput, OutputValidity.Valid, DisplayUnits.None, LedColourType.None, true)
    {
      if (legends != null)
      {
        AddLegends(legends);
      }
    }

    public StringDisplayAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, TextValueEventArgs initialValue = null, string[] legends = null)
      : this(new FunctionId(name, regularity, regular, index), initialValue, legends)
    {
    }

    /// <summary>
    /// Discards input; the function is built with InputValidity.NoInput.
    /// </summary>
    protected internal override void Input(ValueEventArgs e)
    {
    }
  }
}
