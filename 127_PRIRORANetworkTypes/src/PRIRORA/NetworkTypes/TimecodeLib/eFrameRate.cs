namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum eFrameRate
    {
        e24FPS,
        e25FPS,
        e30DFFPS,
        e30FPS,
        Set25Fps = e25FPS,
        _30fps = e30FPS,
    }
}
