/*
 * Extends IHasMicLiveActions with a read-only observable collection of LED switch controls for
 * monitor cut.
 */
using System.Collections.ObjectModel;
using PRIRORA.UIFramework.Assigner;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup.Interfaces
{
    public interface IHasMonitorCutOption : IHasMicLiveActions
    {
        ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> MonitorCut { get; set; }
    }
}
