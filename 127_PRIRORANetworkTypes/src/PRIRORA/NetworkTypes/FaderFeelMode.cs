namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum FaderFeelMode
    {
        // Members are added by the parts that name them.
        // The fader feel settings, each with its fader resistance in the broadcast tile manager (193).
        Light,
        Medium,
        Heavy,
    }
}
