/*
 * Extends IHasMonitorSource with a default source held as a plain, not read-only, collection of
 * multi-switch view models.
 */
using System.Collections.ObjectModel;
using PRIRORA.UIFramework.Assigner;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup.Interfaces
{
    public interface IHasStudioMonitorSource : IHasMonitorSource
    {
        ObservableCollection<MultiSwitchViewModel> DefaultSource { get; set; }
    }
}
