using System.ComponentModel;

namespace PRIRORA.DraneNo.IODevice
{
    /// <summary>
    /// Numbering starts at 1, so 0 is not a valid sub-host.
    /// </summary>
    public enum SubHostId
    {
        [Description("Audio")]
        Audio = 1,
        [Description("GPIO")]
        Gpi,
        [Description("Temperature")]
        Temperature,
        [Description("Fan")]
        Fan,
        [Description("Psu")]
        Psu,
        [Description("AES")]
        Aes,
        /// <summary>
        /// Description differs from the member name; displays use the description.
        /// </summary>
        [Description("AES Pair")]
        ChannelSwitch,
        [Description("DanteModule")]
        DanteModule,
        [Description("DiagnosticEvents")]
        DiagnosticEvents,
        /// <summary>
        /// A device's analogue IO on XLR4 connectors, beside its Audio IO (<see cref="Hal.Xlr4AnalogueIo"/>).
        /// </summary>
        [Description("Audio XLR4")]
        Audio4,
        /// <summary>
        /// A device's DHCP sub-host, whose connection 046's Dante HC drivers keep in step with the device's sync switch.
        /// </summary>
        [Description("DHCP")]
        Dhcp,
        // The sub hosts of a Dante device's first channels, as 133's Dante source translator looks them up (A before C).
        A,
        C,
    }
}
