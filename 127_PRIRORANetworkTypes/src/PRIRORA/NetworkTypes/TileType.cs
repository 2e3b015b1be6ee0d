namespace PRIRORA.NetworkTypes
{
    /// <summary>The kind of a control surface tile; declared here because part 041 names it.</summary>
    public enum TileType
    {
        // Members are added by the parts that name them.
        Invalid,
        Fader,
        Control,
        Master,
        MasterMix,
        AuxBusMasterMix,
        CompositeMasterSlave,
        ControlDeprecated,
        MasterDeprecated,
        MasterCentre,
        MiscFunctionCardDeprecated,
        ModernStudioFullMasterMix,
        Fader500,
        Control500,
        Master500,
    }
}
