using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioServer.SystemCapabilities
{
    /// <summary>
    /// Which I/O of a system model may be used: every regular of a regularity is available unless this
    /// availability lists it as unavailable.
    /// </summary>
    public sealed class IoAvailability
    {
        private readonly HashSet<Tuple<AssignerRegularity, int>> m_unavailable = new HashSet<Tuple<AssignerRegularity, int>>();

        public IoAvailability(IEnumerable<Tuple<AssignerRegularity, int>> unavailable = null)
        {
            if (unavailable != null)
            {
                m_unavailable.UnionWith(unavailable);
            }
        }

        public bool GetAvailability(AssignerRegularity regularity, int regular)
        {
            return !m_unavailable.Contains(Tuple.Create(regularity, regular));
        }
    }
}
