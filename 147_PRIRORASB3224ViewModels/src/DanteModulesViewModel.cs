/*
 * Builds a read-only list of Dante module view models numbered from 1 up to the count passed in,
 * and registers each module as a child.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.SB_32_24.ViewModels
{
    public class DanteModulesViewModel : ContainerViewModel, IDanteModulesVm
    {
        private System.Collections.ObjectModel.ReadOnlyObservableCollection<IDanteModuleVm> modules;

        public DanteModulesViewModel(int moduleCount = 0)
        {
            // With the default count of 0, Enumerable.Range yields nothing and the list is empty.
            // A negative count makes Range throw ArgumentOutOfRangeException.
            var danteModuleContainer = new System.Collections.ObjectModel.ObservableCollection<IDanteModuleVm>(
                                                                  Enumerable.Range(1, moduleCount)
                                                                            .Select(number => CreateModule(number)));
            Modules = new System.Collections.ObjectModel.ReadOnlyObservableCollection<IDanteModuleVm>(danteModuleContainer);

            AddChildren(danteModuleContainer.Cast<UIFramework.ViewModel>());
        }

        [AssignableComponent("Modules")]
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<IDanteModuleVm> Modules
        {
            get { return modules; }
            private set { modules = value; }
        }

        private static IDanteModuleVm CreateModule(int number)
        {
            // Number 2 is the only module built with an SRC switch. For a count of 3, the list
            // holds a plain module, then the SRC module, then another plain module.
            if (number == 2)
            {
                return new DanteModuleWithSrcViewModel { Number = number };
            }
            return new DanteModuleViewModel { Number = number };
        }
    }
}
