/*
 * Drives the secondary Blacklight port. On broadcast-family builds it gets the base error-state
 * monitor, not the primary one with the device-mismatch check. It always configures redundancy
 * with RedundancyRank.Backup.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using Options;

namespace PRIRORA.Blacklight
{
    /// <summary>
    /// Object that represents and provides access to a Blacklight device.
    /// </summary>
    public class SecondaryBlacklightPortDriver : BlacklightPortDriver
    {
        #region Constructors
        internal SecondaryBlacklightPortDriver(int portNumber, RedundancyRank dspCoreRedundancyRank)
            : base(portNumber, dspCoreRedundancyRank)
        {
            if (Options.Options.IsBroadcastFamily)
            {
                ErrorStateMonitor = new BlacklightPortErrorStateMonitor(this);
            }
        }
        #endregion

        #region Public Methods
        public override void ConfigureRedundancy(bool redundancyEnabled, RedundancyScheme redundancyScheme)
        {
            // The enabled flag and scheme pass through unchanged; only the rank differs from the
            // primary port's Main.
            ConfigureRedundancy(redundancyScheme, RedundancyRank.Backup, redundancyEnabled);
        }
        #endregion
    }
}
