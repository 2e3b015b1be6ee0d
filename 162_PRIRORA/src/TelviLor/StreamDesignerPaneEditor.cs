/*
 * Builds an assigner function with pulse input, output and display units, a TwoDPControl display
 * and an amber LED, and passes the other arguments on.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace TelviLor
{
  internal class StreamDesignerPaneEditor : AssignerFunction
  {
    public StreamDesignerPaneEditor(string elementOfMessage, AssignerRegularity regularity, int multiplier,
      int displayDivider)
      : base(elementOfMessage, regularity, multiplier, displayDivider, DisplayAs.TwoDPControl, null,
      InputValidity.Pulse, OutputValidity.Pulse, DisplayUnits.Pulses, LedColourType.Amber, true)
    {
    }
  }
}
