/*
 * Display-only function that shows a regularity/regular pair. Input is ignored, and the owner
 * pushes new values with SendValue. A missing initial value becomes
 * RegularityRegularValueEventArgs.NotSet, and legends are added only when supplied.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  public class ReadonlyRegularityRegularAssignerFunction : DisableableAssignerFunction
  {
    public ReadonlyRegularityRegularAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, RegularityRegularValueEventArgs initialValue = null, LedColourType baseColour = LedColourType.None, string[] legends = null) : base(name, regularity, regular, index, DisplayAs.ReadOnlyRegularityRegular, initialValue ?? RegularityRegularValueEventArgs.NotSet, InputValidity.NoInput, OutputValidity.Valid, DisplayUnits.None, baseColour)
    {
      if (legends != null)
      {
        AddLegends(legends);
      }
    }

    /// <summary>
    /// Discards all input, matching the InputValidity.NoInput passed to the base.
    /// </summary>
    protected internal override void Input(ValueEventArgs e)
    {
    }

    public void SendValue(RegularityRegularValueEventArgs newValue)
    {
      SendToDisplays(newValue);
    }

    /// <summary>
    /// Wraps the pair in new event args and sends it, the same as the other overload.
    /// </summary>
    public void SendValue(AssignerRegularity regularity, int regular)
    {
      SendToDisplays(new RegularityRegularValueEventArgs(regularity, regular));
    }
  }
}
