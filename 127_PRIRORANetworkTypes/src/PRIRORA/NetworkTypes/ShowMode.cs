namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ShowMode
    {
        // 196's show mode view model, which makes a button for each member.
        Fader,
        Procursus,
        QuClear,
    }
}
