/*
 * Immutable regularity and regular pair that, when passed to a crossfade, replaces the function's
 * own values in the fade registration.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class SnapshotFilterArgs
    {
        public AssignerRegularity Regularity { get { return m_regularity; } }
        public int Regular { get { return m_regular; } }
        public SnapshotFilterArgs(AssignerRegularity regularity, int regular)
        {
            m_regularity = regularity;
            m_regular = regular;
        }

        private readonly AssignerRegularity m_regularity;
        private readonly int m_regular;
    }
}
