/*
 * Creates one SignalSwitcherViewModel per one-to-many regular, in the order AllRegulars yields
 * them. It exposes them through a read-only observable wrapper and registers them as children.
 * LoadInScope extends the scope with "SignalSwitchers." and loads the scoped children within it.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using System.Collections.ObjectModel;

namespace PRIRORA.ViewModel.SignalSwitcher
{
    public class SignalSwitchersViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly ReadOnlyObservableCollection<SignalSwitcherViewModel> switchers;

        public SignalSwitchersViewModel()
        {
            ObservableCollection<SignalSwitcherViewModel> list = new ObservableCollection<SignalSwitcherViewModel>();
            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.OneToMany))
            {
                list.Add(new SignalSwitcherViewModel(regular));
            }
            // The wrapper keeps callers from adding or removing switchers while still reflecting
            // the underlying list.
            switchers = new ReadOnlyObservableCollection<SignalSwitcherViewModel>(list);
            AddChildren(list);
        }
        
        public ReadOnlyObservableCollection<SignalSwitcherViewModel> Switchers => switchers;

        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope.Extend("SignalSwitchers."));
        }
    }
}
