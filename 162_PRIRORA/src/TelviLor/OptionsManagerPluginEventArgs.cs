/*
 * An AssignerFunction set up for Boolean display, switch input and LED-status output. Its Input
 * override is empty, so values sent to it are discarded.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace TelviLor
{
  class OptionsManagerPluginEventArgs : AssignerFunction
  {
    public OptionsManagerPluginEventArgs(string name, AssignerRegularity regularity, int regular, int index) : 
      base(name, regularity, regular, index, DisplayAs.Boolean, null, InputValidity.SwitchEventInput, 
        OutputValidity.LedStatusOutput, DisplayUnits.Sec, LedColourType.None, true)
    {
    }

    protected override void Input(ValueEventArgs e)
    {
    }
  }
}
