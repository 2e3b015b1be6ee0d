/*
 * Exposes only the child LED switch view models whose output is currently valid. The constructor
 * registers all the given switches as children and subscribes to each one's OutputValidityChanged.
 * It then computes the first filtered list. Every later validity change rebuilds Switches as a new
 * collection and raises its change notification.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using NetworkTypes;
    using UtilsLib;

    public class MultiSwitchViewModel : ViewModel, IHasLedSwitchViewModels, INotifyPropertyChanged
    {
        /// <summary>
        /// The full set of switches, fixed at construction; Switches is always filtered from this
        /// set.
        /// </summary>
        private readonly IEnumerable<LedSwitchAssignerControlViewModel> allSwitches;

        private IEnumerable<LedSwitchAssignerControlViewModel> validSwitches;

        public MultiSwitchViewModel (IEnumerable<LedSwitchAssignerControlViewModel> switches)
        {
            var me = allSwitches = switches.BuildReadOnlyObservableCollection();
            var mc = me as IEnumerable<LedSwitchAssignerControlViewModel>;
            this.AddChildren(mc);

            foreach (var lsavm in this.allSwitches)
            {
                lsavm.OutputValidityChanged += OnSwitchOutputValidityChanged;
            }

            this.UpdateSwitches();
        }

        public IEnumerable<LedSwitchAssignerControlViewModel> Switches
        {
            get
            {
                return this.validSwitches;
            }

            // No equality check is made, because each update produces a fresh collection and
            // should always notify the view.
            private set
            {
                this.validSwitches = value;
                this.OnPropertyChanged(() => this.Switches);
            }
        }

        private void OnSwitchOutputValidityChanged (object sender, System.EventArgs e)
        {
            // Any single switch changing validity triggers a full refilter of all switches.
            this.UpdateSwitches();
        }

        private void UpdateSwitches ()
        {
            this.Switches = GetValidSwitches(this.allSwitches);
        }
        
        private static IEnumerable<LedSwitchAssignerControlViewModel> GetValidSwitches (IEnumerable<LedSwitchAssignerControlViewModel> switches)
        {
            // Where keeps the original switch order, so valid switches appear in the order they
            // were passed to the constructor.
            return switches.Where(lsavm => lsavm.OutputValid == OutputValidity.Valid).BuildReadOnlyObservableCollection();
        }

    }
}
