namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum LedColourType
    {
        NotSet,
        None,
        Normal,
        Off,
        Red,
        Black,
        Automatic,
        ColourNone = None,
        Default,
        GreenRedAmber,
        Blink,
        Gblue,
        Green,
        Lblue,
        Magenta,
        Mblue,
        Mgray,
        Orange,
        Unlit,
        White,
        Yellow,
    }
}
