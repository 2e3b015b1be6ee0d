/*
 * A MADI port on a host card that also hosts a collection of devices. The constructor takes the
 * regularity and number from the host card, creates the devices child with 64 as its second
 * argument, and copies the card's display string. The IHostsDevices members pass through to
 * Devices. Load runs the base load first, then loads the devices in a scope built with an empty
 * name.
 */
using System.ComponentModel;
using PRIRORA.ViewModel.IO.Device;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.IO
{
    public class DeviceBulkIOPortViewModel : MadiPortViewModel, IHostsDevices, INotifyPropertyChanged
    {
        private MadiPortRangeViewModel m_hostCard;
        private DevicesViewModel m_devices;

        public DeviceBulkIOPortViewModel(MadiPortRangeViewModel hostCard, short numberOnCard)
            : base(hostCard.Regularity, hostCard.Number, numberOnCard)
        {
            HostCard = hostCard;
            // Devices is set only here and cleared in Dispose, so the IHostsDevices members and
            // Load dereference null if used after disposal.
            AddChildren(Devices = new DevicesViewModel(this, 64));
            SelectedValueDisplayString = hostCard.SelectedValueDisplayString;
        }

        public MadiPortRangeViewModel HostCard
        {
            get { return m_hostCard; }
            private set { m_hostCard = value; }
        }

        public DevicesViewModel Devices
        {
            get { return m_devices; }
            private set { m_devices = value; }
        }

        SelectableRealAssignerControlData[] IHostsDevices.AdcGains
        {
            get { return Devices.AdcGains; }
        }

        SelectableRealAssignerControlData[] IHostsDevices.DacGains
        {
            get { return Devices.DacGains; }
        }

        LedSwitchAssignerControlViewModel[] IHostsDevices.AttentionLedsClearers
        {
            get { return Devices.AttentionLedsClearers; }
        }

        public override void Load()
        {
            base.Load();
            // The using block disposes the scope as soon as Devices has loaded in it.
            using (AssignerScope scope = BuildAssignerScope(string.Empty))
            {
                scope.Load(Devices);
            }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // References are dropped before base.Dispose, which still runs from the
                    // finally block if this part throws.
                    Devices = null;
                    HostCard = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
