namespace PRIRORA.ConsoleIO {
    /// <summary>
    /// Sub-host kinds; values are implicit from zero, so inserting or reordering members changes
    /// the numbers of later ones.
    /// </summary>
    public enum SubHostID {
        Analogue,
        Aes,
        Gpi,
        Channel,
        DryChannel,
        Aux,
        DryAux,
        Stem,
        DryStem,
        Master,
        DryMaster,
        Vca,
        EffectsRack,
        Talkback,
        SoloChannel,
        MatrixChannel,
        Matrix,
        Madi,
        Blacklight,
        EffectsLoop,
        Scene,
        Midi,
        Dante,
        GpioLogicBlock,
        TrackBus,
        MixMinus,
        AflBus,
        PflBus,
        ToneBus,
        IdentBus,
        StudioMonitor,
        MonitorSection,
        Event,
        IpMidi,
        ExternalGpi,
        ExternalMidi,
        SignalSwitcher,
        VirtualGpio,
        // The two local sub hosts of the MADI inputs (133's local source translator leaves their redirected channels to
        // the MADI one; its other version calls them Madi1Input and Madi2Input).
        Video0,
        Video1,
        // The console's own sub host, whose routes the audio server's force-all snapshot loader (020) leaves out.
        // Numbered clear of the implicit values above.
        Console = 100,
    }
}
