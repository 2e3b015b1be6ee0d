/*
 * Base for a port view model tied to a DSP core redundancy rank, a port number and an index within
 * that port. Only the primary port, at index 0, creates the device IP address list and adds it as
 * a child. GetScope combines the regularity, number and index with the rank-prefixed name, so
 * derived classes build their controls where the port belongs.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO
{
    public abstract class BlacklightPortViewModel : ContainerViewModel
    {
        private readonly StringListAssignerControlViewModel m_deviceIpAddresses;

        protected readonly RedundancyRank m_dspCoreRedundancyRank;
        protected readonly int m_portIndex;
        private BlacklightDeviceTypeViewModel m_detectedDeviceType;
        private readonly short m_portNumber;

        protected BlacklightPortViewModel(RedundancyRank dspCoreRedundancyRank, short number, int index = 0)
        {
            m_dspCoreRedundancyRank = dspCoreRedundancyRank;
            m_portIndex = index;
            m_portNumber = number;
            if (IsPrimaryPort)
            {
                // Non-primary ports leave m_deviceIpAddresses null, so code reading
                // DeviceIpAddresses must handle null for any index other than 0.
                AddChildren(m_deviceIpAddresses = new StringListAssignerControlViewModel());
            }
        }

        public StringListAssignerControlViewModel DeviceIpAddresses
        {
            get { return m_deviceIpAddresses; }
        }

        public BlacklightDeviceTypeViewModel DetectedDeviceType
        {
            get { return m_detectedDeviceType; }
            // Nothing here assigns DetectedDeviceType, so it stays null until a derived class sets
            // it.
            protected set { m_detectedDeviceType = value; }
        }

        public bool IsPrimaryPort
        {
            get { return m_portIndex == 0; }
        }

        public AssignerRegularity Regularity
        {
            get { return AssignerRegularity.BlacklightPort; }
        }

        public int Number
        {
            get { return m_portNumber; }
        }

        /// <summary>
        /// The scope the port's controls are built in: names under "&lt;rank&gt;DspCore." (such as "MainDspCore."), at the
        /// port's regularity, with its number as the regular and its index (0 for the primary port) as the index.
        /// </summary>
        protected AssignerScope GetScope()
        {
            return new AssignerScope { Regularity = Regularity, Regular = Number, Index = m_portIndex }
                .Extend(m_dspCoreRedundancyRank + "DspCore.");
        }
    }
}
