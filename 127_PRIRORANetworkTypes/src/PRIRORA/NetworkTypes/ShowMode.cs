namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ShowMode
    {
        // Members are added by the parts that name them.
        // Named by the graphics assigner (092).
        Fader,
        Faders,
        Presets,
        Quick,
        Routes,
        Talkback,
        // 196's show mode view model.
        Procursus,
        QuClear,
    }
}
