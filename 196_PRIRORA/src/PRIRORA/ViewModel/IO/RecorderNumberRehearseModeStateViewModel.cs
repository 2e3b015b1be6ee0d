/*
 * Mirrors the rehearse flag of the in-use recorder that currently carries a given number, and
 * forwards set requests from the GUI to that recorder's Rehearse view model. RefreshRecorder looks
 * the recorder up. Attaching subscribes to its teardown, name and rehearse changes, updates the
 * legend and enables RequestSetValue. Detaching reverses this through Reset, which restores the
 * plain-number legend, shows false and disables requests. A lock guards the recorder field, so
 * swaps, legend updates and request forwarding all see one consistent recorder.
 */
using System;
using System.Globalization;
using System.Linq;

namespace PRIRORA.ViewModel.IO
{
    /// <summary>
    /// Represents the rehearse-mode state of the recorder specified by a
    /// given number.
    /// </summary>
    public class RecorderNumberRehearseModeStateViewModel : BoolViewModel
    {
        private readonly int recorderNumber;
        private RecorderViewModel recorder;
        private readonly object recorderLock = new object();

        public RecorderNumberRehearseModeStateViewModel(int recorderNumber)
        {
            this.recorderNumber = recorderNumber;

            // There is no recorder yet, so Reset only sets the legend to the number and leaves
            // requests disabled.
            Reset();
        }

        /// <summary>
        /// Gets the number of the recorder whose rehearse-mode state this view model represents.
        /// </summary>
        public int RecorderNumber
        {
            get { return recorderNumber; }
        }

        #region Methods

        private RecorderViewModel Recorder
        {
            get
            {
                lock (recorderLock)
                {
                    return recorder;
                }
            }
            set
            {
                lock (recorderLock)
                {
                    // Assigning the same recorder again does nothing, which prevents duplicate
                    // event subscriptions.
                    if (recorder == value)
                        return;

                    // Detaching runs first so the old recorder's handlers are removed before the
                    // new one is wired. A null value leaves the view model in its reset state.
                    DetachRecorder();

                    AttachRecorder(value);
                }
            }
        }

        private void AttachRecorder(RecorderViewModel newRecorder)
        {
            if (newRecorder == null)
            {
                Reset();
                return;
            }

            // The field is set before UpdateLegend, which reads it. Requests are enabled last, so
            // none are forwarded before attaching completes.
            recorder = newRecorder;
            recorder.TearingDown += OnRecorderTearingDown;
            recorder.Name.ValueChanged += OnRecorderNameChanged;

            AttachRehearse(recorder.Rehearse);
            UpdateLegend();

            EnableRequestSetValue();
        }

        private void DetachRecorder()
        {
            if (recorder == null)
                return;

            recorder.TearingDown -= OnRecorderTearingDown;

            // Name is checked for null before unsubscribing from it.
            NameViewModel nameVm = recorder.Name;
            if (nameVm != null)
                nameVm.ValueChanged -= OnRecorderNameChanged;

            // Reset also detaches the rehearse handler and clears the field.
            Reset();
        }

        private void AttachRehearse(BoolViewModel rehearse)
        {
            rehearse.ValueChanged += OnRehearseValueChanged;

            Display(rehearse.Value);
        }

        private void DetachRehearse(BoolViewModel rehearse)
        {
            if (rehearse == null)
                return;

            rehearse.ValueChanged -= OnRehearseValueChanged;

            Display(false);
        }

        private void EnableRequestSetValue()
        {
            RequestSetValue = RequestRehearse;
        }

        private void UpdateLegend()
        {
            if (recorder == null)
            {
                SetDefaultLegend();
            }
            else
            {
                string recorderName = recorder.Name.Value;
                if (!String.IsNullOrEmpty(recorderName))
                    recorderName = " (" + recorderName + ")";

                // For recorder 3 named "Main" the legend is "3 (Main)"; an empty or null name
                // leaves just "3".
                LongLegend = RecorderNumber.ToString() + recorderName;
                OnPropertyChanged("LongLegend");
            }
        }

        private void Reset()
        {
            SetDefaultLegend();
            DisableRequestSetValue();

            if (recorder == null)
                return;

            // The rehearse view model is detached while the field still references the recorder;
            // clearing the field first would skip the unsubscribe.
            DetachRehearse(recorder.Rehearse);
            recorder = null;
        }

        private void SetDefaultLegend()
        {
            LongLegend = RecorderNumber.ToString(CultureInfo.InvariantCulture);
            OnPropertyChanged("LongLegend");
        }

        private void DisableRequestSetValue()
        {
            RequestSetValue = null;
        }

        public void RefreshRecorder()
        {
            // Picks the first in-use recorder whose number matches. If none matches, null is
            // assigned, which detaches any current recorder.
            Recorder = RecorderViewModel.InUseInstances.FirstOrDefault(IsMatchingRecorder);
        }
        #endregion // Methods

        #region EventHandling
        private void OnRecorderTearingDown(object sender, EventArgs e)
        {
            // Going through the property takes the lock and fully detaches the recorder that is
            // being torn down.
            Recorder = null;
        }

        private void OnRecorderNameChanged(object sender, EventArgs e)
        {
            lock (recorderLock)
            {
                // The lock keeps the recorder from being swapped while its name is read for the
                // legend.
                UpdateLegend();
            }
        }

        private void OnRehearseValueChanged(object sender, EventArgs e)
        {
            var rehearseVm = sender as BoolViewModel;

            Display(rehearseVm.Value);
        }

        private void RequestRehearse(bool value)
        {
            // The locked getter is read once into a local, so the null check and the forwarded
            // call use the same recorder.
            RecorderViewModel currentRecorder = Recorder;
            // The displayed value is not set here; it changes when the recorder's Rehearse raises
            // ValueChanged.
            if (currentRecorder != null)
            {
                // Pass back to the recorder this instance represents its rehearse-mode value.
                currentRecorder.Rehearse.RequestSetValue(value);
            }
        }
        #endregion // EventHandling

        private bool IsMatchingRecorder(RecorderViewModel candidate)
        {
            return candidate.Number.Value == RecorderNumber;
        }
    }
}
