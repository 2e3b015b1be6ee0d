namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum BlacklightPortMode
    {
        // Members are added by the parts that name them.

        /// <summary>No Blacklight mode is set on the port.</summary>
        NoBlacklight = 0,

        /// <summary>The port carries one MADI device.</summary>
        SingleMadi,

        /// <summary>The port bridges to a Dante control network.</summary>
        DanteControlNetwork,

        /// <summary>The port bridges to a Dante network.</summary>
        DanteColNetwork,

        // The port modes of 017's port mode functions: the Blacklight modes of a port whose physical mode is
        // Blacklight, and the XLight mode of a port whose physical mode is XLighting.
        BlacklightStandAlone = 4,
        Blacklight_LEGACY = 5,
        Blacklight16 = 6,
        Blacklight30 = 7,
        XLightStandardSpeed = 8,
    }

    public static class BlacklightPortModeExtensions
    {
        /// <summary>
        /// True for the modes in which the port bridges to another network (its MADI ports then take
        /// the bridge's TDM layout) rather than carrying MADI.
        /// </summary>
        public static bool IsBridgeMode(this BlacklightPortMode mode)
        {
            return mode == BlacklightPortMode.DanteControlNetwork || mode == BlacklightPortMode.DanteColNetwork;
        }
    }
}
