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
