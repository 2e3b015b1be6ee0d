using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.FlipToFader
{
    /// <summary>
    /// Flip to fader for all faders: the "FlipToFaderState.FlipAllFadersFunc" switch that the tile groups (026) give
    /// the master tile.
    /// </summary>
    public class FlipManager
    {
        public ToggleSwitchFunction FlipAllFaders { get; } = new ToggleSwitchFunction("FlipToFaderState.FlipAllFadersFunc", AssignerRegularity.Global, 0, 0);
    }
}
