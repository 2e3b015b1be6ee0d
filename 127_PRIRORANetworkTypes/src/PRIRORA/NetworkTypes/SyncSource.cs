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
    }
}
