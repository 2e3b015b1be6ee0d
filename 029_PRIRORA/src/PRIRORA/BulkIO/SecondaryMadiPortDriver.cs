namespace PRIRORA.BulkIO
{
    using NetworkTypes.IODevice;
    using NetworkTypes.Redundancy;

    /// <summary>
    /// Driver of the secondary (redundant) port of a MADI connector; it carries no IO of its own.
    /// </summary>
    public class SecondaryMadiPortDriver : MadiPortDriver
    {
        private readonly RedundancyRank dspCoreRedundancyRank;

        public SecondaryMadiPortDriver(int globalIndex, int lockStatusIndex, int redundancyStatusIndex, RedundancyRank dspCoreRedundancyRank)
            : base(globalIndex, lockStatusIndex, redundancyStatusIndex)
        {
            this.dspCoreRedundancyRank = dspCoreRedundancyRank;
            FinishInit();
        }

        public override RedundancyRank DspCoreRedundancyRank
        {
            get { return this.dspCoreRedundancyRank; }
        }

        /// <summary>
        /// A secondary port is always the backup in its redundancy.
        /// </summary>
        public override void ConfigureRedundancy(RedundancyScheme redundancyScheme, bool isReadOnly = false, bool? enable = default)
        {
            this.ConfigureRedundancy(redundancyScheme, RedundancyRank.Backup, isReadOnly, enable);
        }
    }
}
