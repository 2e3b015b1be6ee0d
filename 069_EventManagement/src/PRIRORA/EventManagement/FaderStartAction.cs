namespace PRIRORA.EventManagement
{
    /// <summary>
    /// What a fader start source starts (EventSource builds one host per action): Play for the
    /// fader open source, which fires when the fader comes up past the start level, PlayLive for
    /// the fader close source, which fires when it goes back below it.
    /// </summary>
    public enum FaderStartAction
    {
        Play,
        PlayLive,
    }
}
