using System;
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.CueAutomation;

namespace PRIRORA.AutomationMenu.ViewModels
{
    /// <summary>
    /// The cue details' scene notes panel: the notes of the selected cue, raised as changed whenever the cue (or what
    /// the control system reports of it) changes, and edited notes sent as the cue's new notes.
    /// </summary>
    public class SceneNotesViewModel : CueDetailsPanelViewModel
    {
        private readonly IUpdatesCueInformation cueInfoUpdater;

        public SceneNotesViewModel(IReportsCueListSelected cueSelectedReporter, IUpdatesCueInformation cueInfoUpdater) : base(cueSelectedReporter)
        {
            this.cueInfoUpdater = cueInfoUpdater;

            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
            {
                { "SceneNotesSelected", Selected = new LedSwitchAssignerControlViewModel() }
            };
        }

        public LedSwitchAssignerControlViewModel Selected { get; private set; }

        /// <summary>The selected cue's notes; empty when no cue is selected.</summary>
        public string SelectedCueNotes
        {
            get { return m_cueSelectedReporter.SelectedCue?.Notes ?? string.Empty; }
        }

        public event EventHandler SelectedCueNotesChanged;

        /// <summary>
        /// Sends the notes for the selected cue. Notes equal to the cue's own (as the view passes back what it has just
        /// been shown) and notes with no cue selected send nothing.
        /// </summary>
        public void Apply(string notes)
        {
            if (m_cueSelectedReporter.SelectedCue == null || (notes ?? string.Empty) == SelectedCueNotes)
            {
                return;
            }

            cueInfoUpdater.SetCueNewNotes(notes);
        }

        protected override void CueSelected_OnCueChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged(nameof(SelectedCueNotes));
            SelectedCueNotesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
