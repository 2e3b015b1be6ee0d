using System.Collections.ObjectModel;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.UIFramework;

namespace PRIRORA.IONet.ViewModels
{
    /// <summary>
    /// A device of the IO management menus: its domain and the views of its inputs and outputs.
    /// </summary>
    public abstract class DeviceViewModelBase<TIo> : ViewModel
        where TIo : DeviceIoViewModelBase
    {
        public DomainViewModel DeviceDomain { get; protected set; }

        public ReadOnlyObservableCollection<TIo> Inputs { get; protected set; }

        public ReadOnlyObservableCollection<TIo> Outputs { get; protected set; }
    }
}
