using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.FftOverlay
{
    /// <summary>
    /// The FFT analyser overlay's switches that the EQ groups (065) and the setup menu (078) name: overlay enabled and
    /// following the selected path.
    /// </summary>
    public class FftOverlayManager
    {
        public ToggleSwitchFunction Enable { get; } = new ToggleSwitchFunction("FftOverlayEnable", AssignerRegularity.Toggle, 0, 0);

        public ToggleSwitchFunction FollowSelected { get; } = new ToggleSwitchFunction("FftOverlayFollowSelectedOn", AssignerRegularity.Toggle, 0, 0);
    }
}
