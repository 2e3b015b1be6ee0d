namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum TouchEventType
    {
        TouchOff,
        TouchOn,
        Release = TouchOff,
        Press = TouchOn,
        Unpress = Release,
        Off = TouchOff,
        On = TouchOn,
        // The fader touch the DAW fader function (060) sends on.
        Touched = TouchOn,
        Untouched = TouchOff,
    }
}
