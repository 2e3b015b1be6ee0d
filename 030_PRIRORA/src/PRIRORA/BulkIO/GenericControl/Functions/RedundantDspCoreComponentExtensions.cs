/*
 * Gives a function-name prefix that names which DSP core, main or backup, a component belongs to.
 * When redundant DSP is not supported, the prefix is empty.
 */
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.BulkIO.GenericControl.Functions
{
    public static class RedundantDspCoreComponentExtensions
    {
        public static string BuildFunctionNamePrefix(this IRedundantDspCoreComponent redundantDspCoreComponent)
        {
            // a prefix is only built if redundant DSP cores are supported
            if (!Options.Options.SupportsRedundantDsp) { return string.Empty; }

            switch (redundantDspCoreComponent.DspCoreRedundancyRank)
            {
                case RedundancyRank.Main:
                    return "MainDspCore.";
                case RedundancyRank.Backup:
                    return "BackupDspCore.";
                // Any rank other than Main or Backup throws, so such a component cannot get
                // function names.
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
