/*
 * Declares access to an integer operating-level parameter and a switch parameter for enabling
 * auto-pad.
 */
using PRIRORA.DraneNo.IODevice.Control;

namespace PRIRORA.DanteStageBox.Driver
{
    public interface IProvidesAnalogueGainConditioning
    {
        IntDeviceParameter OperatingLevel { get; }
        SwitchDeviceParameter AutoPadEnable { get; }
    }
}
