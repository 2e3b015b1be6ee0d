namespace PRIRORA.AudioEngineLib
{
    /// <summary>The two legs of a stereo process, as indexes of its input routes.</summary>
    public enum LinkChannels
    {
        LEFT = 0,
        RIGHT = 1
    }
}
