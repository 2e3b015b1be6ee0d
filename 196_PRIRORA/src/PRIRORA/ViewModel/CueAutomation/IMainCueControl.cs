/*
 * Reports the current, next and selected cues and whether the current cue has changes, with a
 * change event for each of the four.
 */
using System;

namespace PRIRORA.ViewModel.CueAutomation
{
    public interface IMainCueControl
    {
        CueViewModel CurrentCue { get; }
        CueViewModel NextCue { get; }
        CueViewModel SelectedCue { get; }
        bool CurrentHasChanges { get; }

        event EventHandler CurrentCueChanged;
        event EventHandler NextCueChanged;
        event EventHandler SelectedCueChanged;
        event EventHandler CurrentHasChangesChanged;
    }
}
