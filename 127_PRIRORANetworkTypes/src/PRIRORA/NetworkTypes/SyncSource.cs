namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum SyncSource
    {
        AES,
        BlackBurst,
        Blii,
        BliiMadi,
        Dante,
        Int,
        MADI,
        Madi,
        NTSC,
        Ntsc,
        Ocp,
        PAL,
        Pal,
        Video,
        Word,
        Wordclock,
        /// <summary>No sync source given (e.g. a clock select with no Blacklight source).</summary>
        Invalid,
        /// <summary>An external clock input.</summary>
        External,
        // 196's clock view models.
        Blacklight,
        Fallback,
        Internal,
        MadiOverBlacklight,
        StreamingRemote,
        Unknown,
        // 150's system clock page (SystemClockGroupBoxView): its source buttons besides Ocp and Video.
        Previous = 100,
        Generator = 101,
        InterfaceSlO = 102,
        // The DSP cores, whose sync availability the audio server (020) provides. Numbered clear of the values above.
        Dsp = 120,
    }
}
