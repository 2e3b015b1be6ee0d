using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace GraphicsAssigner
{

  /// <summary>
  /// This function sends out the index of the selected switch.
  /// </summary>
  internal class MemoryProviderPaneEditor : AssignerFunction
  {
    public MemoryProviderPaneEditor(string name) : base(name + ".SelectedIndex", AssignerRegularity.Page,
        0, 0, DisplayAs.IoConfigDisplay, null, InputValidity.Fault, OutputValidity.Valid,
        DisplayUnits.Off, LedColourType.Off, true) { }

    /// <summary>
    /// Write-only: every assignment sends the index to the displays at once, and nothing is stored.
    /// </summary>
    public int DetachActivity { set { SendToDisplays(new IntValueEventArgs(value)); } }

    /// <summary>
    /// Input is ignored; the function is built with input validity set to fault.
    /// </summary>
    protected override void Input(ValueEventArgs e)
    {
    }
  }

}
