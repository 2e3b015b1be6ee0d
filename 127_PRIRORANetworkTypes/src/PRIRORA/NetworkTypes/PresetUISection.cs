namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum PresetUISection
    {
        // Members are added by the parts that name them.
        // The path preset sections, as the path presets screen (196) and the channel details' panels (033) name them.
        // Unknown (the default): no section chosen yet; None: no section, so no templates folder.
        Unknown,
        None,
        // Pseudo sections: the whole path, the path presets section of the path presets screen (every section
        // available), and a console register file.
        WholePathSection,
        PathPresetSection,
        ConsoleRegisterFile,
        PathSelect,
        StereoLink,
        StereoOrder,
        // The equaliser: as saved by either family, and as each family loads it.
        EqualiserSection,
        EqualiserSectionBroadcastFamily,
        EqualiserSectionFollowingFamily,
        EQFiltersBayFull,
        // The dynamics: each family's data, and the channel details' two dynamics processors.
        DynamicsSectionBroadcastFamily,
        DynamicsSectionFollowingFamily,
        Processor1Dynamics,
        Processor2Dynamics,
        Delay,
        Insert,
        Panning,
        FadersControls,
        OutputMetering,
        RoutingOptionsSelectables,
        EyeconixSection,
        Values,
        AllValues,
        RemoteFocusBusCp150,
        RemoteFocusBusCs18,
        RemoteFocusBusCs18Expander,
        AuditorHaloConfig,
    }
}
