using System.Windows.Controls;

namespace PRIRORA.FrontPanel.Shared.Controls
{
    /// <summary>
    /// The spectrum graph of an FFT analyser shown in a meter bridge slot (066's MeterBridge FftAnalyserControl names
    /// it Graph, under its three frequency labels). A control whose look its style's template gives; the slot sets
    /// none of its members.
    /// </summary>
    public class FftGraph : Control
    {
    }
}
