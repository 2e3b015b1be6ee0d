using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// The SB 16.12's Dante modules, numbered from 1; module 2 is the one with a sample rate converter, as the box
    /// builds it (144's DanteModuleIOBuilder).
    /// </summary>
    public class DanteModulesViewModel : ContainerViewModel, IDanteModulesVm
    {
        public DanteModulesViewModel(int moduleCount)
        {
            var modules = Enumerable.Range(1, moduleCount)
                .Select(number => number == 2 ? new DanteModuleWithSrcViewModel { Number = number } : (ContainerViewModel)new DanteModuleViewModel { Number = number })
                .ToArray();
            Modules = new ReadOnlyObservableCollection<IDanteModuleVm>(new ObservableCollection<IDanteModuleVm>(modules.Cast<IDanteModuleVm>()));
            AddChildren(modules);
        }

        [AssignableComponent("Modules")]
        public ReadOnlyObservableCollection<IDanteModuleVm> Modules { get; private set; }
    }
}
