/*
 * Exposes the cue list as cue event args and raises CueListChanged when the list changes.
 */
using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ViewModel.CueAutomation
{
    public interface IReportsCueList
    {
        List<CueValueEventArgs> CueList { get; }
        event EventHandler CueListChanged;
    }
}
