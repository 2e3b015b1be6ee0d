/*
 * Holds the assigner-backed controls for one layer bank entry: a selected LED switch, a colour
 * enum control and a name label. The constructor fixes a message name prefix from the collection
 * type and stores the bank's regular number. LoadInScope later extends the caller's scope with
 * that prefix, puts the regular number on it and builds the three controls under their message
 * names. Selected's LED state is watched, and owners learn through LayerBankNoLongerSelected
 * whenever it reports off.
 */
using System;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.LayerManager
{
    public class LayerBankBaseViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly string m_messageNamePrefix;
        private LedSwitchAssignerControlViewModel m_selected;
        private LabelDisplayViewModel m_name;
        private GenericEnumValueNameAssignerControlViewModel m_colour;
        private int m_regular;
        public event EventHandler LayerBankNoLongerSelected;

        public LayerBankBaseViewModel(int regular, LayerManagerUtils.CollectionType collectionType)
        {
            // The collection type's text followed by a dot; LoadInScope passes it to
            // AssignerScope.Extend, so a type reading A yields the extension "A.".
            m_messageNamePrefix = collectionType + ".";
            Regular = regular;

            AddChildren(Selected = new LedSwitchAssignerControlViewModel(),
                        Colour = new GenericEnumValueNameAssignerControlViewModel(),
                        Name = new LabelDisplayViewModel());

            // The handler is attached to the instance created here and is the only place
            // LayerBankNoLongerSelected is raised from.
            Selected.BoolLedStateChanged += OnSelectedBoolLedStateChanged;
        }

        public LedSwitchAssignerControlViewModel Selected
        {
            get { return m_selected; }
            set
            {
                m_selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }

        public GenericEnumValueNameAssignerControlViewModel Colour
        {
            get { return m_colour; }
            set
            {
                m_colour = value;
                OnPropertyChanged(nameof(Colour));
            }
        }

        public LabelDisplayViewModel Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public int Regular
        {
            get { return m_regular; }
            private set
            {
                m_regular = value;
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            AssignerScope scope = assignerScope.Extend(m_messageNamePrefix);
            // The extended scope carries this bank's regular number, so banks built from the same
            // parent scope each get their own regular value.
            scope.Regular = Regular;

            scope.BuildAssignerControls(new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>
                                        {
                                           { Selected, "Selected" },
                                           { Colour, "Colour" },
                                           { Name, "Name" }
                                        });
        }

        private void OnSelectedBoolLedStateChanged(object sender, EventArgs e)
        {
            if (!(sender is LedSwitchAssignerControlViewModel vm))
                return;

            // Raised on every change notification that leaves the LED off, not only on a
            // true-to-false transition, because the previous state is not kept.
            if (!vm.BoolLedState)
                OnLayerBankNoLongerSelected();
        }

        /// <summary>
        /// Protected virtual: a subclass override that skips the base call stops the event from
        /// being raised.
        /// </summary>
        protected virtual void OnLayerBankNoLongerSelected()
        {
            LayerBankNoLongerSelected?.Invoke(this, EventArgs.Empty);
        }
    }
}
