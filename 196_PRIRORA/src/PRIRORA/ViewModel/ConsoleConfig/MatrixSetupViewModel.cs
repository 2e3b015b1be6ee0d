/*
 * Holds one matrix's input and output counts, together with a selector that keeps at most one path
 * collection marked as selected. User edits through the Inputs and Outputs setters mark the
 * console configuration as having pending changes; the internal Update methods store values
 * without doing so. An Outputs edit is not stored here but raised as RequestSetOutputs, so that a
 * handler can approve it and apply it through UpdateOutputs.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UIFramework;
using PRIRORA.DisplayUtils;
using PRIRORA.DisplayUtils.ConsoleConfig;
using PRIRORA.ViewModel.ConsoleConfig;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class MatrixSetupViewModel : PRIRORA.UIFramework.ViewModel
    {
        private readonly ConsoleConfigurationViewModel consoleConfigVm;
        private int inputs;
        private int outputs;
        private string idLabel;
        private int maxInputs;

        public MatrixSetupViewModel(string idLabel, int maxInputs, ConsoleConfigurationViewModel consoleConfigVm)
        {
            this.consoleConfigVm = consoleConfigVm;
            MaxInputs = maxInputs;
            IdLabel = idLabel;
        }

        public int Inputs
        {
            get { return inputs; }
            set
            {
                // Clamps only from above: 40 against a limit of 32 stores 32.
                UpdateInputs(value > MaxInputs ? MaxInputs : value);
                SetPendingChanges();
            }
        }

        public int Outputs
        {
            get { return outputs; }
            set
            {
                // Stores nothing itself; with no subscriber the value is lost, though pending
                // changes are still marked.
                OnRequestSetOutputs(value);
                SetPendingChanges();
            }
        }

        public string IdLabel
        {
            get { return idLabel; }
            private set
            {
                idLabel = value;
                OnPropertyChanged("IdLabel");
            }
        }

        public int MaxInputs
        {
            get { return maxInputs; }
            private set
            {
                maxInputs = value;
                OnPropertyChanged("MaxInputs");
            }
        }

        /// <summary>
        /// Used for loading and for applying approved values, so it marks nothing pending and
        /// applies no clamp.
        /// </summary>
        internal void UpdateInputs(int value)
        {
            inputs = value;
            OnPropertyChanged("Inputs");
        }

        internal void UpdateOutputs(int value)
        {
            outputs = value;
            OnPropertyChanged("Outputs");
        }

        private void SetPendingChanges()
        {
            consoleConfigVm.SetPathConfigPendingChanges();
        }

        public event EventHandler RequestSetOutputs;

        protected virtual void OnRequestSetOutputs(int value)
        {
            // Copies the handler first, so an unsubscribe between the null check and the call
            // cannot invoke null.
            var eventHandler = RequestSetOutputs;
            if (eventHandler != null)
            {
                eventHandler(this, new IntValueEventArgs(value));
            }
        }
    }

    public class PathCollectionSelectorViewModel : PRIRORA.UIFramework.ViewModel
    {
        private IInterCancellingSelectedPathCollection currentSelectedCollection;

        public PathCollectionSelectorViewModel()
        {
        }

        public IInterCancellingSelectedPathCollection CurrentSelectedCollection
        {
            get { return currentSelectedCollection; }
            set
            {
                currentSelectedCollection = value;
                OnPropertyChanged("CurrentSelectedCollection");
            }
        }

        /// <summary>
        /// Does nothing for the collection already selected. Otherwise it deselects the old
        /// collection, stores the new one and marks it selected; passing null clears the selection.
        /// Setting CurrentSelectedCollection directly changes no IsCollectionSelected flags.
        /// </summary>
        public void SetCurrentSelectedPathCollection(IInterCancellingSelectedPathCollection selectedCollection)
        {
            if (CurrentSelectedCollection == selectedCollection)
            {
                return;
            }

            if (CurrentSelectedCollection != null)
            {
                CurrentSelectedCollection.IsCollectionSelected = false;
            }

            CurrentSelectedCollection = selectedCollection;

            if (CurrentSelectedCollection != null)
            {
                CurrentSelectedCollection.IsCollectionSelected = true;
            }
        }
    }
}
