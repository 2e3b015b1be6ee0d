using System.Collections.ObjectModel;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.UIFramework;

namespace PRIRORA.IONet.ViewModels
{
    /// <summary>
    /// One direction (inputs or outputs) of a device in the IO management menus: the domain it
    /// belongs to and the domains that can be routed.
    /// </summary>
    public abstract class DeviceIoViewModelBase : ViewModel
    {
        public abstract string Name { get; }

        public DomainViewModel ParentDomain { get; protected set; }

        public ReadOnlyObservableCollection<IoManagementDomainViewModel> RoutableDomains { get; protected set; }
    }
}
