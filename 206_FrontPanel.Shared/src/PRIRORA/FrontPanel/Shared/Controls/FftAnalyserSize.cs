namespace PRIRORA.FrontPanel.Shared.Controls
{
    /// <summary>
    /// The size an FFT analyser is shown at (066's MeterBridge FftAnalyserControl.ControlSize): Standard, its default.
    /// </summary>
    public enum FftAnalyserSize
    {
        Standard,
    }
}
