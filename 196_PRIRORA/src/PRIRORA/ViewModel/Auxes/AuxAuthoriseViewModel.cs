/*
 * Builds the top-level entries of an aux selector menu from an AuxMenuBuilder: the builder's aux
 * branch node, when there is one, then its recent-selections node. The list is rebuilt when the
 * builder raises MenuChanged, and after NewAuxSelected records a selection. Each rebuild swaps in
 * a new collection and raises AuxSelectorDisplayListChanged. The list is stored statically, so
 * every instance shares it and the most recent rebuild from any instance wins.
 */
using System.Collections.ObjectModel;
using ViewModel;
using PRIRORA.UIFramework.Assigner;
using System;

namespace PRIRORA.ViewModel.Auxes
{
    public class AuxAuthoriseViewModel : ContainerViewModel
    {
        #region Private Properties

        private readonly global::ViewModel.AuxMenuBuilder auxSelectionService;

        /// <summary>
        /// This field is static, so one instance's rebuild replaces the list every other instance
        /// exposes.
        /// </summary>
        private static ObservableCollection<AuxAuthoriseMenuNode> auxSelectorDisplayList;
        #endregion //Private Propeties

        #region Public Events

        public event EventHandler AuxSelectorDisplayListChanged;
        #endregion // Public Events

        public AuxAuthoriseViewModel()
        {
            auxSelectionService = new global::ViewModel.AuxMenuBuilder();
            // The refresh runs before MenuChanged is subscribed, so the list exists as soon as
            // construction ends. The change event it raises here can have no subscribers yet.
            RefreshAuxSelectorDisplayList();
            auxSelectionService.MenuChanged +=
                OnAuxSelectionsChanged;
        }

        #region Public Properties

        public static ObservableCollection<AuxAuthoriseMenuNode> AuxSelectorDisplayList
        {
            get
            {
                return auxSelectorDisplayList;
            }
            private set
            {
                auxSelectorDisplayList = value;
                
            }
        }
        #endregion //Public Properties

        #region Private Methods

        private void RefreshAuxSelectorDisplayList()
        {
            // Each refresh makes a new collection instead of editing the old one, so listeners
            // must re-read the property after the event.
            AuxSelectorDisplayList = BuildAuxSelectorDisplayList();
            OnAuxSelectorDisplayListChanged();
        }

        private void OnAuxSelectorDisplayListChanged()
        {
            EventHandler handler = AuxSelectorDisplayListChanged;
            if(handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        private ObservableCollection<AuxAuthoriseMenuNode> BuildAuxSelectorDisplayList()
        {
            var list = new ObservableCollection<AuxAuthoriseMenuNode>();
            // The branch is skipped when null, but the recent-selections node is always added, so
            // the list holds one or two entries.
            if (auxSelectionService.AuxBranch != null)
            {
                list.Add(auxSelectionService.AuxBranch);
            }
            list.Add(auxSelectionService.RecentAuxSelections);

            return list;
        }

        private void OnAuxSelectionsChanged(object sender, EventArgs e)
        {
            // Builder changes go through the base class's UpdateUI. NewAuxSelected instead calls
            // the refresh directly.
            UpdateUI(RefreshAuxSelectorDisplayList, false);
        }

        #endregion //Private Methods

        #region Public Methods
        public void NewAuxSelected(NetworkTypes.RegularAndRegularity regular)
        {
            // The selection is recorded before the rebuild, so the new list already contains it.
            auxSelectionService.AddRecentSelection(regular);
            RefreshAuxSelectorDisplayList();
        }
        #endregion //Public Methods
    }
}
