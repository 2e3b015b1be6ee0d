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
    }
}
