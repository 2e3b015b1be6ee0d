using System.Windows.Controls;

namespace PRIRORA.FrontPanel.Shared.Controls.FFTOverlay
{
    /// <summary>
    /// The LED switch button that selects the FFT overlay on an EQ graph (031's channel details EQ filters view names it
    /// fftOverlayButton). A view whose look and content its style and data context give; the EQ view sets none of its
    /// members.
    /// </summary>
    public class FftOverlayLedSwitchSelectButtonView : UserControl
    {
    }
}
