/*
 * Exposes the selected cue and its lock state, and raises SelectedCueChanged when the selection
 * changes.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ViewModel.CueAutomation
{
    public interface IReportsCueListSelected
    {
        CueValueEventArgs SelectedCue { get; }
        bool SelectedCueIsLocked { get; }
        event EventHandler SelectedCueChanged;
    }
}
