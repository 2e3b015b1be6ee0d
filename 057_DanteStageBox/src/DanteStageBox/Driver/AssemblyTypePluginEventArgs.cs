/*
 * Abstract base giving analogue gain conditioning: subclasses supply the auto pad switch, while
 * asking it for the operating level through the interface always throws NotSupportedException.
 */
namespace DanteStageBox.Driver
{
    using System;

    using PRIRORA.DanteStageBox.Driver;
    using PRIRORA.DraneNo.IODevice.Control;
    using PRIRORA.UtilsLib;

    internal abstract class AssemblyTypePluginEventArgs : IProvidesAnalogueGainConditioning
    {
        protected AssemblyTypePluginEventArgs()
        { }

        public abstract SwitchDeviceParameter AutoPadEnable { get; }

        IntDeviceParameter IProvidesAnalogueGainConditioning.OperatingLevel => throw new NotSupportedException();
    }
}
