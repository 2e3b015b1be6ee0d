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
    }
}
