/*
 * Drives a row of preset buttons: a press recalls a preset and a hold stores one. Both actions go
 * through two integer assigner controls that are bound when LoadInScope is called. Buttons are
 * enabled only while the recall control's input is valid. A press or hold is sent only when the
 * button index lies within the corresponding control's MinVal..MaxVal.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class ReassignMatrixPresetsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public ReassignMatrixPresetsViewModel (int numButtons)
        {
            // Buttons are created before the two child controls, which the constructor's own
            // comment relies on for teardown order.
            PresetButtons = CreateCollection(numButtons, CreatePresetButton);

            // presetStoreViewModel, presetRecallViewModel need to be the last things created, so they are the last things destroyed,
            // because they listen to the other buttons.
            AddChildren(PresetStoreViewModel = new IntAssignerControlViewModel(), PresetRecallViewModel = new IntAssignerControlViewModel());

            // Recall validity alone gates every button, including its store action on hold.
            PresetRecallViewModel.InputValidityChanged += UpdatePresetButtonsEnabled;

            // Sets the initial enabled state before any validity event has arrived.
            UpdatePresetButtonsEnabled(null, new EventArgs());
        }

        /// <summary>
        /// Leaves PresetButtons and both child controls null; LoadInScope and the button handlers
        /// depend on the numButtons constructor.
        /// </summary>
        public ReassignMatrixPresetsViewModel ()
        {
        }

        private IntAssignerControlViewModel PresetStoreViewModel { get; set; }

        private IntAssignerControlViewModel PresetRecallViewModel { get; set; }

        public ReadOnlyObservableCollection<IndexedButtonViewModel> PresetButtons { get; private set; }

        private void UpdatePresetButtonsEnabled (object sender, EventArgs e)
        {
            foreach (var button in PresetButtons)
            {
                button.Enabled = PresetRecallViewModel.InputValid == NetworkTypes.InputValidity.Valid;
            }
        }

        public void LoadInScope (AssignerScope assignerScope)
        {
            PresetRecallViewModel.BuildAssignerControl(assignerScope, "ReassignMatrixPresetRecall");
            PresetStoreViewModel.BuildAssignerControl(assignerScope, "ReassignMatrixPresetStore");
        }

        private void OnPresetButtonPressed (object sender, EventArgs e)
        {
            var ibvm = sender as IndexedButtonViewModel;

            // For example, with MinVal 1 and MaxVal 8, pressing button 9 sends nothing.
            if (ibvm != null && ibvm.ButtonIndex >= PresetRecallViewModel.MinVal && ibvm.ButtonIndex <= PresetRecallViewModel.MaxVal)
            {
                PresetRecallViewModel.RequestSetValue(ibvm.ButtonIndex);
            }
        }

        private void OnPresetButtonHeld (object sender, EventArgs e)
        {
            var ibvm = sender as IndexedButtonViewModel;

            // The store range is checked separately, so a button can be in range for recall but
            // not for store.
            if (ibvm != null && ibvm.ButtonIndex >= PresetStoreViewModel.MinVal && ibvm.ButtonIndex <= PresetStoreViewModel.MaxVal)
            {
                PresetStoreViewModel.RequestSetValue(ibvm.ButtonIndex);
            }
        }

        private static ReadOnlyObservableCollection<T> CreateCollection<T> (int count, Func<int, T> converter)
        {
            return new ReadOnlyObservableCollection<T>(new ObservableCollection<T>(Enumerable.Range(1, count).Select(converter)));
        }

        private IndexedButtonViewModel CreatePresetButton (int index)
        {
            // The index is not shifted, so buttons are numbered 1 to numButtons, unlike the
            // zero-based leg buttons.
            return new IndexedButtonViewModel(index) { PressedEvent = OnPresetButtonPressed, HeldEvent = OnPresetButtonHeld };
        }
    }
}
