namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// The kind of device on a Blacklight port, as detected from the hardware (016's
    /// BlacklightDeviceStatus) or as configured for the port. Members are added by the parts that
    /// name them.
    /// </summary>
    public enum BlacklightDeviceType
    {
        /// <summary>No device is on (or configured for) the port.</summary>
        NoDevice = 0,

        /// <summary>Nothing has been detected on the port yet.</summary>
        Unknown,

        /// <summary>A MADI device with four BNC ports.</summary>
        MadiBnc4,

        /// <summary>A MADI device with eight BNC ports.</summary>
        MadiBnc8,

        /// <summary>A single TDM device: its primary MADI ports only.</summary>
        TdmDevice,

        /// <summary>A 64-channel MADI device whose every port is twinned for redundancy.</summary>
        Madi64RedundancyTwinnedDevice,

        /// <summary>A Dante control network (16 channels) over the port.</summary>
        DanteControlNetwork16,

        /// <summary>A Dante network (32 channels) over the port.</summary>
        DanteColNetwork32,

        /// <summary>A Dante HC bridge at an external location.</summary>
        DanteInternal,

        /// <summary>A Dante HC bridge on board.</summary>
        DanteOnboard,

        /// <summary>A Dante HC bridge with sample rate conversion, at an external location.</summary>
        DanteSrcInternal,

        /// <summary>A Dante HC bridge with sample rate conversion, on board.</summary>
        DanteSrcOnboard,

        /// <summary>A Blacklight HC bridge.</summary>
        BlacklightBridge,

        /// <summary>An XLight HC bridge.</summary>
        XLightBridge,

        /// <summary>A device reporting an upper MCU version.</summary>
        XliteFako,

        /// <summary>A device whose MCU version is below the Dante versions.</summary>
        SixtyTwoXLite,

        /// <summary>An internal Blacklight Plus device.</summary>
        BlacklightPlusInternal,

        /// <summary>An internal Blacklight Plus MADI device.</summary>
        BlacklightPlusInternalMadi,
        Single,
        Twin,
        Sapphire,
        TonoscoteMk5,
        UltritaMK3,
        UltritaMk4,
        BlademasterVideoMaster,
        BlademasterVideoSlave,

        // The devices whose MADI port status reporting 017's MADI-on-Blacklight controller sets: one that uses the
        // primary MADI ports only, a MADI device on both primary and secondary ports, and the (dual) sample rate
        // converters.
        Noise4816AX = 26,
        MadiX32Pro = 27,
        SampleRateConverter = 28,
        DualSampleRateConverter = 29,
    }

    public static class BlacklightDeviceTypeExtensions
    {
        /// <summary>
        /// True for the devices that bridge the port to another network (the HC bridges and the Dante
        /// networks): their port is in a bridge mode rather than MADI.
        /// </summary>
        public static bool IsBridgeDeviceType(this BlacklightDeviceType deviceType)
        {
            switch (deviceType)
            {
                case BlacklightDeviceType.DanteControlNetwork16:
                case BlacklightDeviceType.DanteColNetwork32:
                case BlacklightDeviceType.DanteInternal:
                case BlacklightDeviceType.DanteOnboard:
                case BlacklightDeviceType.DanteSrcInternal:
                case BlacklightDeviceType.DanteSrcOnboard:
                case BlacklightDeviceType.BlacklightBridge:
                case BlacklightDeviceType.XLightBridge:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The port mode that the device works in; NoBlacklight for a device that sets none.
        /// </summary>
        public static BlacklightPortMode GetBlacklightPortMode(this BlacklightDeviceType deviceType)
        {
            switch (deviceType)
            {
                case BlacklightDeviceType.MadiBnc4:
                case BlacklightDeviceType.MadiBnc8:
                    return BlacklightPortMode.SingleMadi;
                case BlacklightDeviceType.DanteControlNetwork16:
                    return BlacklightPortMode.DanteControlNetwork;
                case BlacklightDeviceType.DanteColNetwork32:
                    return BlacklightPortMode.DanteColNetwork;
                default:
                    return BlacklightPortMode.NoBlacklight;
            }
        }
    }
}
