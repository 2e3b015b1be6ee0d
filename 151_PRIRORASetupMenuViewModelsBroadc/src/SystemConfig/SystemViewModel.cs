/*
 * Groups eleven system setup child view models into one container and exposes each through a
 * read-only property. The constructor creates and registers them, wires the offline config child
 * to drive space changes, and gives the service child a callback that reads the console id from
 * the licence details child. Load hands all scoped children a System.-prefixed global assigner
 * scope. View attach and detach are forwarded to nine of the children, but not to the offline
 * config or about window view models.
 */
using System;
using System.Linq;
using System.Windows;
using PRIRORA.FrontPanel.Shared.ViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.FileBrowser;
using PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig.OfflineConfig;
using PRIRORA.ViewModel.Licence;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    public sealed class SystemViewModel : ContainerViewModel
    {
        private Visibility serviceVisibility;

        private readonly SurfaceViewModel surface;
        private readonly HardwareConfigViewModel hardwareConfig;
        private readonly SystemUpdateViewModel systemUpdate;
        private readonly DataViewModel dataVm;
        private readonly ServiceViewModel service;
        private readonly FaderViewModel fader;
        private readonly OfflineConfigViewModel offlineConfig;
        private readonly TelnetAccessViewModel telnetAccess;
        private readonly LicenceDetailsViewModel licenceDetails;
        private readonly AboutWindowViewModel aboutWindowViewModel;
        private readonly NetworkConfigViewModel networkConfig;

        
        public SystemViewModel()
        {
            // Starts collapsed; the setter raises a notification only on a real change.
            ServiceVisibility = Visibility.Collapsed;
            // Assigning each field inside the argument list makes the field and the registered
            // child the same instance.
            AddChildren(surface = new SurfaceViewModel(),
                hardwareConfig = new HardwareConfigViewModel(),
                systemUpdate = new SystemUpdateViewModel(),
                dataVm = new DataViewModel(),
                fader = new FaderViewModel(),
                offlineConfig = new OfflineConfigViewModel(),
                telnetAccess = new TelnetAccessViewModel(),
                licenceDetails = new LicenceDetailsViewModel(),
                aboutWindowViewModel = new AboutWindowViewModel(),
                service = new ServiceViewModel(GetConsoleId),
                networkConfig = new NetworkConfigViewModel());

            // The singleton's event keeps a reference to the offline config child for as long as
            // the subscription stands.
            SystemDriveSpaceViewModel.Instance.DriveSpacedChanged += OfflineConfig.OnDriveSpaceChanged;
        }

        
        public SurfaceViewModel Surface { get { return surface; } }
        
        public HardwareConfigViewModel HardwareConfig { get { return hardwareConfig; } }
        
        public SystemUpdateViewModel SystemUpdate { get { return systemUpdate; } }
        
        public DataViewModel DataVm { get { return dataVm; } }
        
        public ServiceViewModel Service { get { return service; } }
        
        public FaderViewModel Fader { get { return fader; } }
        
        public OfflineConfigViewModel OfflineConfig { get { return offlineConfig; } }
        
        public TelnetAccessViewModel TelnetAccess { get { return telnetAccess; } }
        
        public LicenceDetailsViewModel LicenceDetails { get { return licenceDetails; } }
        
        public AboutWindowViewModel AboutWindowViewModel { get { return aboutWindowViewModel; } }
        
        public NetworkConfigViewModel NetworkConfig { get { return networkConfig; } }

        public Visibility ServiceVisibility
        {
            get { return serviceVisibility; }
            set
            {
                if (value != serviceVisibility)
                {
                    serviceVisibility = value;
                    OnPropertyChanged("ServiceVisibility");
                }
            }
        }


        
        public override void Load()
        {
            base.Load();

            // base.Load runs before the children are loaded, and all scoped children share this
            // one scope, with index 0 and global regularity.
            var scope = new AssignerScope
            {
                NamePrefix = "System.",
                Regularity = AssignerRegularity.Global,
                Regular = AssignerRegularityHelper.Min(AssignerRegularity.Global),
                Index = 0
            };
            LoadAllScopedChildren(scope);
        }
        
        public override void FirstViewAttached()
        {
            // The base call runs before any child sees the attach. LastViewDetached reverses this:
            // the children detach first and the base call runs last.
            base.FirstViewAttached();

            Surface.FirstViewAttached();
            HardwareConfig.FirstViewAttached();
            SystemUpdate.FirstViewAttached();
            DataVm.FirstViewAttached();
            Service.FirstViewAttached();
            Fader.FirstViewAttached();
            TelnetAccess.FirstViewAttached();
            LicenceDetails.FirstViewAttached();
            NetworkConfig.FirstViewAttached();
        }

        public override void LastViewDetached()
        {
            Fader.LastViewDetached();
            Service.LastViewDetached();
            DataVm.LastViewDetached();
            SystemUpdate.LastViewDetached();
            HardwareConfig.LastViewDetached();
            Surface.LastViewDetached();
            TelnetAccess.LastViewDetached();
            LicenceDetails.LastViewDetached();
            NetworkConfig.LastViewDetached();
            base.LastViewDetached();
        }

        
        /// <summary>
        /// Passed to the service child as a delegate in the constructor. It reads through the
        /// licence details child on every call, so it returns the console id current at the time of
        /// the call.
        /// </summary>
        public string GetConsoleId() { return LicenceDetails.LicenceDetailsListDisplayViewModel.ConsoleId; }
    }
}
