/*
 * Exposes the non-skipped cues and a requested selection by unique ID, raising an event when
 * either changes.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.ViewModel.CueAutomation
{
    public interface ICueList
    {
        List<CueViewModel> NonSkippedCuesList { get; }
        int RequestSelectCueUniqueId { get; set; }

        event EventHandler NonSkippedCuesListChanged;
        event EventHandler RequestSelectCueUniqueIdChanged;
    }
}
