/*
 * Read-only text function: it starts by showing initialString, ignores all input, and SendValue
 * wraps a new string and sends it to the displays. Legends are added only when given.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class ReadonlyStringAssignerFunction : DisableableAssignerFunction
  {
    public ReadonlyStringAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string initialString, string[] legends = null) : base(name, regularity, regular, index, DisplayAs.ReadOnlyText, new TextValueEventArgs(initialString), InputValidity.NoInput, OutputValidity.Valid, DisplayUnits.None, LedColourType.None)
    {
      if (legends != null)
      {
        AddLegends(legends);
      }
    }

    /// <summary>
    /// Input is discarded; the base is constructed with InputValidity.NoInput.
    /// </summary>
    protected internal override void Input(ValueEventArgs e)
    {
    }

    public void SendValue(string newString)
    {
      SendToDisplays(new TextValueEventArgs(newString));
    }
  }
}
