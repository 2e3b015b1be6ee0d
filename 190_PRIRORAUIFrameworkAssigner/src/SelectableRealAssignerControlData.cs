/*
 * Pairs an LED switch view model used for selection with a real-valued assigner view model, and
 * adds both as children. BuildAssignerControl builds both in one scope: the real control uses the
 * given name and the switch uses that name prefixed with "Select". DestroyAssignerControl destroys
 * the real control first and then the switch. The secondary real view model is only stored.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using AssignerLib;

    public class SelectableRealAssignerControlData : ContainerViewModel, ISelectableRealValue, INotifyPropertyChanged, IBuildsAssignerControl
    {
        private LedSwitchAssignerControlViewModel m_selectViewModel;
        private RealAssignerControlViewModel m_realValueViewModel;
        private RealAssignerControlViewModel m_secondaryRealValueViewModel;

        /// <summary>
        /// createEffectiveRealViewModel picks the effective subclass for the real view model; the
        /// secondary view model is not added as a child.
        /// </summary>
        public SelectableRealAssignerControlData(bool createEffectiveRealViewModel = false, RealAssignerControlViewModel secondaryRealValueVm = null)
        {
            this.SecondaryRealValueViewModel = secondaryRealValueVm;
            this.AddChildren(
                this.SelectViewModel = new LedSwitchAssignerControlViewModel(),
                this.RealValueViewModel = createEffectiveRealViewModel ? new EffectiveRealAssignerControlViewModel() : new RealAssignerControlViewModel());
        }

        /// <summary>
        /// C# overload resolution picks this constructor for a call with no arguments over the one
        /// whose parameters are all optional.
        /// </summary>
        public SelectableRealAssignerControlData()
            : this(false)
        {
        }

        public LedSwitchAssignerControlViewModel SelectViewModel
        {
            get => this.m_selectViewModel;
            private set => this.m_selectViewModel = value;
        }

        public RealAssignerControlViewModel RealValueViewModel
        {
            get => this.m_realValueViewModel;
            private set => this.m_realValueViewModel = value;
        }

        public RealAssignerControlViewModel SecondaryRealValueViewModel
        {
            get => this.m_secondaryRealValueViewModel;
            private set => this.m_secondaryRealValueViewModel = value;
        }

        /// <summary>
        /// Null unless the effective subclass was created, and null after DestroyAssignerControl
        /// clears the real view model.
        /// </summary>
        public EffectiveRealAssignerControlViewModel EffectiveRealValueViewModel => this.RealValueViewModel as EffectiveRealAssignerControlViewModel;

        public bool BuildAssignerControl(AssignerScope assignerScope, string name)
        {
            // For a name "Gain" this maps the real view model to "Gain" and the switch to
            // "SelectGain".
            Dictionary<IBuildsAssignerControl, string> buildables = new()
            {
                [this.RealValueViewModel] = name,
                [this.SelectViewModel] = $"Select{name}",
            };

            assignerScope.BuildAssignerControls(buildables);

            // Returns true whenever BuildAssignerControls returns without throwing.
            return true;
        }

        /// <summary>
        /// Stops at the first failure. Each reference is cleared only after its own control is
        /// destroyed, so a false return from the switch leaves the real view model already cleared.
        /// </summary>
        public bool DestroyAssignerControl()
        {
            if (!this.RealValueViewModel.DestroyAssignerControl())
            {
                return false;
            }

            this.RealValueViewModel = null;

            if (!this.SelectViewModel.DestroyAssignerControl())
            {
                return false;
            }

            this.SelectViewModel = null;

            return true;
        }
    }
}
