/*
 * Describes one side of a signal switcher: its fixed display name, whether it is selected, and the
 * route-name control it shows. IsSelected notifies only when its value really changes. RouteNames
 * notifies on every assignment.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.SignalSwitcher
{
    public class SignalSwitcherRoutesViewModel : UIFramework.ViewModel
    {
        private readonly string name;
        private bool isSelected;
        private RouteNamesAssignerControlViewModel routeNames;

        public SignalSwitcherRoutesViewModel(string name)
        {
            this.name = name;
        }

        public string Name => name;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public RouteNamesAssignerControlViewModel RouteNames
        {
            get { return routeNames; }
            set
            {
                // There is no equality check, so assigning the same control again still raises
                // PropertyChanged.
                routeNames = value;
                OnPropertyChanged(nameof(RouteNames));
            }
        }
    }
}
