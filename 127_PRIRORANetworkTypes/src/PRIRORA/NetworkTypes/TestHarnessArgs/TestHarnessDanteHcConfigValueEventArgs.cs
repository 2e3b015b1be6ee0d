namespace PRIRORA.NetworkTypes.TestHarnessArgs
{
    /// <summary>
    /// A test harness's request about the Dante HC configuration of one Blacklight port, and the reply that reports
    /// the port's configuration (045's TestHarnessDanteHcConfigFunction).
    /// </summary>
    public class TestHarnessDanteHcConfigValueEventArgs : ValueEventArgs
    {
        /// <summary>What the request does: set the port's configuration, remove it, or only report it.</summary>
        public enum TestHarnessDanteHcConfigAction
        {
            SetConfig,
            Remove,
            LogActive,
        }

        public TestHarnessDanteHcConfigValueEventArgs(int blacklightPortNumber, TestHarnessDanteHcConfigAction danteHcConfigAction,
            string danteHcName, string location, ushort dualDomainChannelCount, ushort dualDomainChannelOffset, bool hasSampleRateConverter)
        {
            BlacklightPortNumber = blacklightPortNumber;
            DanteHcConfigAction = danteHcConfigAction;
            DanteHcName = danteHcName;
            Location = location;
            DualDomainChannelCount = dualDomainChannelCount;
            DualDomainChannelOffset = dualDomainChannelOffset;
            HasSampleRateConverter = hasSampleRateConverter;
        }

        public int BlacklightPortNumber { get; }

        public TestHarnessDanteHcConfigAction DanteHcConfigAction { get; }

        public string DanteHcName { get; }

        /// <summary>The device's location by name ("Local" or "Remote").</summary>
        public string Location { get; }

        public ushort DualDomainChannelCount { get; }

        public ushort DualDomainChannelOffset { get; }

        public bool HasSampleRateConverter { get; }
    }
}
