/*
 * Extends IHasMicLiveActions with a read-only observable collection of LED switch controls for
 * monitor dim.
 */
using System.Collections.ObjectModel;
using PRIRORA.UIFramework.Assigner;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup.Interfaces
{
    public interface IHasMonitorDimOption : IHasMicLiveActions
    {
        ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> MonitorDim { get; set; }
    }
}
