namespace PRIRORA.GraphicsAssignerLib
{
    // The graphics assigner's own query modes, which its query info (OnQueryInfo) and flip and follow assigner read;
    // 127's QueryMode and ShowMode hold the setup menu's query buttons (196). Declared in this namespace, which those
    // readers' lookup reaches before their using of PRIRORA.NetworkTypes.
    public enum QueryMode
    {
        Compressed,
        Expanded,
    }

    public enum ShowMode
    {
        Fader,
        // The flip and follow assigner's name for Fader.
        Faders = Fader,
        Presets,
        Quick,
        Routes,
        Talkback,
    }
}
