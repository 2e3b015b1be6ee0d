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
        // The broadcast tiles (193): the tile types BroadcastTileManager reads from a tile ID (Unknown for an ID it
        // does not know, as ConsoleHardwareConfigStore gives Invalid), and the names the tiles give themselves: the
        // channel strip tile (a fader tile), the TS300 boom, centre and joystick (power) tiles, the TCR300 centre
        // (16 strip) and studio monitor tiles and the TS300 fader tile.
        Unknown = Invalid,
        ChannelStrip = Fader,
        BroadcastChannelTile = ChannelStrip,
        Ts300Boom = 1700,
        Ts300Centre,
        Ts300Joystick,
        Tcr300Centre,
        Tcr300StudioMonitor,
        Ts300Fader,
        Operational = Ts300Joystick,
        Strip16 = Tcr300Centre,
        // No tile at a position (196 AutomationCrossfadeFilterViewModel); numbered clear of the values above.
        NoTile = 1800,

        // Named by the main screen's tile groups (026), which build group and control names from them: the channel and
        // broadcast master tiles, the focus and master fader function panels, the quad, TCR power and beam tiles. Numbered
        // clear of the values above.
        ChanTile = 7500,
        BroadcastMasterTile = 7501,
        FocusFaderFunctionPanel = 7502,
        MasterFaderFunctionPanel = 7503,
        Quad = 7504,
        TcrPowerTile = 7505,
        Beam = 7506,

        // Named by the front panel's general tile assignment (088). Numbered clear of the values above.
        Corrections = 7600,
    }
}
