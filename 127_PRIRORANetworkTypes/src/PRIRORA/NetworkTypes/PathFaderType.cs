namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum PathFaderType
    {
        // Members are added by the parts that name them.
        // No remote fader drives the path (132's overview strip shows its remote indicator off when both its AFV and
        // production automation faders are Off).
        Off,
        // The channel view's fader remote control (033): the primary fader (Default) and the secondary fader (Mute) a
        // production automation or AFV controller can drive.
        Default,
        Mute,
    }
}
