namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum DisplayAs
    {
        DisplayAsUnknown,
        dB,
        dB_shortened,
        dB_legacy2dp,
        dBu,
        dBSPL,
        dBFS,
        DbGain,
        Hz,
        mS_toms,
        mS,
        PC,
        X,
        Percent_Linear,
        Percent_SepticLog,
        ModulationDepth,
        Mix1Mix2,
        mVPa,
        Stones,
        BPM,
        m,
        d,
        d_0to360,
        ToneShotGainCompRatio,
        SLIDER_RATE,
        SLIDER_SPREAD,
    }
}
