/*
 * Extends IHasMicLiveActions with a read-only collection of LED switch controls for
 * MonitorTbInhibit.
 */
using System.Collections.ObjectModel;
using PRIRORA.UIFramework.Assigner;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup.Interfaces
{
    public interface IHasMonitorTbInhibitOption : IHasMicLiveActions
    {
        ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> MonitorTbInhibit { get; set; }
    }
}
