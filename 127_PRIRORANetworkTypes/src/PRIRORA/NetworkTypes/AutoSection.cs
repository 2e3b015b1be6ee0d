namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum AutoSection
    {
        allPassFilter,
        audioFollowVideo,
        autoMix,
        auxBus,
        auxBusDry,
        busSettings,
        chanFader,
        chanFader2,
        chanFaderRemote,
        chanMuteSolo,
        delay,
        displaySettings,
        dyn1,
        dyn2,
        dynamicsComp,
        dynamicsGate,
        eq,
        externalControl,
        filter,
        fx,
        input,
        inputCaption,
        layerBankView,
        masterBus,
        masterBusDry,
        mixMinusBus,
        muteMaster,
        pan,
        stemBus,
        stemBusDry,
        trackBus,
        vcaGroup,
        None,
        // A section shown to the user (101's clear attention switch).
        Shown,
    }
}
