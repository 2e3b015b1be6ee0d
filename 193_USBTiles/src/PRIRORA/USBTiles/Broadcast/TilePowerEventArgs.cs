/*
 * Carries a power event for one tile: its configuration, a power distribution card index, a PSU
 * index and that PSU's status. The constructor stores all four values and the read-only properties
 * return them as given. The indices are not range-checked.
 */
using System;
using ConsoleHardwareConfiguration = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PowerStatus = PRIRORA.RalneRen.Platform.PowerStatus;

#nullable enable
namespace PRIRORA.USBTiles.Broadcast
{
    public class TilePowerEventArgs : EventArgs
    {
        private readonly ConsoleHardwareConfiguration.TileConfig m_tileConfig;
        private readonly int m_pdcIndex;
        private readonly int m_psuIndex;
        private readonly PowerStatus.PsuStatus m_psuStatus;

        public TilePowerEventArgs(
            ConsoleHardwareConfiguration.TileConfig tileConfig,
            int powerDistributionCardIndex,
            int psuIndex,
            PowerStatus.PsuStatus psuStatus)
        {
            m_tileConfig = tileConfig;
            m_pdcIndex = powerDistributionCardIndex;
            m_psuIndex = psuIndex;
            m_psuStatus = psuStatus;
        }

        public ConsoleHardwareConfiguration.TileConfig TileConfig => m_tileConfig;

        public int PowerDistributionCardIndex => m_pdcIndex;

        public int PsuIndex => m_psuIndex;

        public PowerStatus.PsuStatus PsuStatus => m_psuStatus;
    }
}
