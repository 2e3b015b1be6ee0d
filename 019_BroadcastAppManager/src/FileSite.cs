/*
 * A local assigner with four controls and four functions, no latency manager, bundles or TCP.
 */
using PRIRORA.AssignerLib;

namespace BroadcastAppManager
{
    internal class FileSite : LocalAssigner
    {
        public FileSite() : base(controlCount: 4, functionCount: 4, latencyManager: null, supportBundles: false, supportTcp: false)
        {
        }
    }
}
