using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.AudioServer.CentreSectionLib.DspRedundancy
{
    /// <summary>
    /// The state monitors of the DSP engines, one for each redundancy rank (reached through
    /// <c>Singleton&lt;GlobalDspStateMonitor&gt;</c>).
    /// </summary>
    public sealed class GlobalDspStateMonitor
    {
        private readonly Dictionary<RedundancyRank, DspStateMonitor> m_monitors;

        private GlobalDspStateMonitor()
        {
            m_monitors = Enum.GetValues(typeof(RedundancyRank)).Cast<RedundancyRank>()
                             .ToDictionary(rank => rank, rank => new DspStateMonitor(rank));
        }

        public DspStateMonitor GetMonitorByRank(RedundancyRank rank)
        {
            return m_monitors[rank];
        }
    }
}
