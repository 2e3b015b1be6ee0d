/*
 * Base monitor source contract with two read-only collections of LED switch controls: one inhibits
 * source selector changes, the other marks the default source active.
 */
using System.Collections.ObjectModel;
using PRIRORA.UIFramework.Assigner;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup.Interfaces
{
    public interface IHasMonitorSource
    {
        ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> InhibitSourceSelectorChanges { get; set; }

        ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> DefaultSourceIsActive { get; set; }
    }
}
