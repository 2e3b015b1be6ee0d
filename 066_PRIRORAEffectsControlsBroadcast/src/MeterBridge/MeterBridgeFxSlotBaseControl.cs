using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MeterBridge
{
    /// <summary>
    /// The control that each effect shown in a meter bridge slot (BBC PPM, FFT analyser, loudness meter and history,
    /// phase scope, true peak meter) is built on: a user control whose content the effect's markup gives.
    /// </summary>
    public class MeterBridgeFxSlotBaseControl : UserControl
    {
    }
}
