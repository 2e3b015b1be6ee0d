namespace PRIRORA.NetworkTypes
{
    /// <summary>What a control surface tile holds: channel strips or master sections.</summary>
    public static class TileTypeExtensions
    {
        public static bool IsChannelTileType(this TileType tileType)
        {
            return tileType == TileType.Fader || tileType == TileType.Fader500;
        }

        public static bool IsMasterTileType(this TileType tileType)
        {
            switch (tileType)
            {
                case TileType.Master:
                case TileType.MasterMix:
                case TileType.AuxBusMasterMix:
                case TileType.CompositeMasterSlave:
                case TileType.MasterCentre:
                case TileType.MasterDeprecated:
                case TileType.ModernStudioFullMasterMix:
                case TileType.Master500:
                    return true;
                default:
                    return false;
            }
        }
    
        /// <summary>
        /// The control tiles (the broadcast tile manager, 193, names them "Control Tile n"): the TS300 boom tile is the
        /// broadcast console's control tile.
        /// </summary>
        public static bool IsControlTileType(this TileType tileType)
        {
            return tileType == TileType.Control || tileType == TileType.ControlDeprecated || tileType == TileType.Control500
                || tileType == TileType.Ts300Boom;
        }

        /// <summary>The TCR300 tiles, which make a console a TCR (193).</summary>
        public static bool IsTcrSpecificTileType(this TileType tileType)
        {
            return tileType == TileType.Tcr300Centre || tileType == TileType.Tcr300StudioMonitor;
        }

        /// <summary>The TS300 centre tile, which makes a console a TS300 (193).</summary>
        public static bool IsTs300CentreTileType(this TileType tileType)
        {
            return tileType == TileType.Ts300Centre;
        }

        /// <summary>
        /// The broadcast tiles without faders (193: the TS300 boom and joystick tiles add none), which take the single
        /// FPGA firmware image rather than the fader tile's.
        /// </summary>
        public static bool IsSingleFpgaTileType(this TileType tileType)
        {
            return tileType == TileType.Ts300Boom || tileType == TileType.Ts300Joystick;
        }

        /// <summary>
        /// The tiles with a focus fader (193): the TS300 centre tile's focus section, and the studio monitor tiles
        /// (the TCR300 studio monitor and TS300 fader tiles) with their studio fader as the focus fader.
        /// </summary>
        public static bool HasFocusFader(this TileType tileType)
        {
            return tileType == TileType.Ts300Centre || tileType == TileType.Tcr300StudioMonitor
                || tileType == TileType.Ts300Fader;
        }

        /// <summary>The tiles with a master fader (193): the TS300 centre tile's master section.</summary>
        public static bool HasMasterFader(this TileType tileType)
        {
            return tileType == TileType.Ts300Centre;
        }

        /// <summary>
        /// The tiles with PFL switches (193): a PFL switch on each strip of the channel tiles and the TCR300 centre
        /// tile, and on the focus and master faders of the TS300 centre and studio monitor tiles.
        /// </summary>
        public static bool HasPflButton(this TileType tileType)
        {
            return tileType.IsChannelTileType() || tileType == TileType.Tcr300Centre || tileType.HasFocusFader()
                || tileType.HasMasterFader();
        }
    }
}
