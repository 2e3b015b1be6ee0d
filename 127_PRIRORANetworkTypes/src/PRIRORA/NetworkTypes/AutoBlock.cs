namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// A block of a path's controls that automation writes and plays back as one, each with its own
    /// automation mode. The shared view models' automation menus (196) build the mode functions'
    /// names from these names ("AutomationMode" + block + "." + mode).
    /// </summary>
    public enum AutoBlock
    {
        Input,
        Routing,
        Fader,
        Aux,
        Insert,
        Trim,
        Dynamics,
        Eq,
        Mix,
        Monitor,
        Gain,
        Pan,
        BusSends,
        FaderFlip,
    }
}
