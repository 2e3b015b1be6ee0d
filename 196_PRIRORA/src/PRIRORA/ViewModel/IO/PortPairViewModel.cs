/*
 * Groups two bulk I/O ports on a MADI card into a redundant pair with a status LED. The
 * constructor creates the LED and both ports through the supplied factory and points each port
 * back at the pair. It then gives both ports the first port's device settings as their redundant
 * settings. Load builds the status LED in the card's scope, with the pair number as the index.
 */
using System;
using PRIRORA.ViewModel.IO.Device;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.ViewModel.IO
{
    public class PortPairViewModel : ContainerViewModel
    {
        private readonly int m_pairNumber;
        private readonly MadiPortRangeViewModel m_parentCard;
        private LedAssignerControlViewModel m_redundancyStatus;
        private DeviceBulkIOPortViewModel m_firstPort;
        private DeviceBulkIOPortViewModel m_secondPort;

        internal PortPairViewModel(MadiPortRangeViewModel parentCard, int pairNumber, global::ViewModel.BulkIOPortFactory createPort)
        {
            PriroraAssert.Assert(parentCard != null);
            PriroraAssert.Assert(createPort != null);

            m_pairNumber = pairNumber;
            m_parentCard = parentCard;

            AddChildren(
                RedundancyStatus
                    = new LedAssignerControlViewModel()
                );

            // Pair n holds ports 2n-1 and 2n, so pair numbers are 1-based: pair 3 gives
            // portFirstNumber 4, which yields ports 5 and 6.
            int portFirstNumber = (pairNumber - 1)*2;
            AddChildren(
                FirstPort = createPort((short) (portFirstNumber + 1)),
                SecondPort = createPort((short) (portFirstNumber + 2))
                );

            FirstPort.RedundantPair = this;
            SecondPort.RedundantPair = this;

            // SetDevices must run after both ports are assigned, because it reads the shared
            // settings through FirstPort.
            SetDevices();
        }

        private void SetDevices()
        {
            DevicesViewModel devices = Devices;
            // The settings come only from the first port, so that port also receives its own
            // settings as RedundantDeviceSettings. If the first port has no devices, both ports
            // get null.
            SettingsViewModel settings = devices != null
                ? devices.Settings
                : null;
            Action<DeviceBulkIOPortViewModel> assignSettings = port =>
            {
                if (port != null && port.Devices != null)
                    port.Devices.RedundantDeviceSettings = settings;
            };
            assignSettings(FirstPort);
            assignSettings(SecondPort);
        }

        public int PairNumber
        {
            get { return m_pairNumber; }
        }

        public DevicesViewModel Devices
        {
            // The pair's Devices is the first port's devices; the second port's devices are not
            // exposed here.
            get
            {
                var port = FirstPort;

                return port != null ? port.Devices : null;
            }
        }

        public LedAssignerControlViewModel RedundancyStatus
        {
            get { return m_redundancyStatus; }
            private set { m_redundancyStatus = value; }
        }

        public DeviceBulkIOPortViewModel FirstPort
        {
            get { return m_firstPort; }
            private set { m_firstPort = value; }
        }

        public DeviceBulkIOPortViewModel SecondPort
        {
            get { return m_secondPort; }
            private set { m_secondPort = value; }
        }

        public override void Load()
        {
            base.Load();
            RedundancyStatus.BuildAssignerControl(
                new AssignerScope
                {
                    Regularity = m_parentCard.Regularity,
                    Regular = m_parentCard.Number,
                    Index = m_pairNumber
                },
                "CardRedundantPairStatus");
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // References are dropped before base.Dispose, which still runs from the
                    // finally block if this part throws.
                    RedundancyStatus = null;
                    FirstPort = null;
                    SecondPort = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
