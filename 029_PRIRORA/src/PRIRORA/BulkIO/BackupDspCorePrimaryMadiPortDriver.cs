/*
 * Primary MADI port driver that reports Backup as its DSP core redundancy rank; it passes null as
 * the base constructor's second argument and calls FinishInit after that base constructor returns.
 */
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.BulkIO
{
    public class BackupDspCorePrimaryMadiPortDriver : PrimaryMadiPortDriver
    {
        public BackupDspCorePrimaryMadiPortDriver(MadiConnector madiConnector)
            : base(madiConnector, null)
        {
            FinishInit();
        }

        public override RedundancyRank DspCoreRedundancyRank
        {
            get
            {
                return RedundancyRank.Backup;
            }
        }//property DspCoreRedundancyRank end
    }//class end
}//namespace end
