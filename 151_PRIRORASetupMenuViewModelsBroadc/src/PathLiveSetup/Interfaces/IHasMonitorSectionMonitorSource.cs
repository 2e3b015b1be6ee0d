/*
 * Extends IHasMonitorSource with a read-only collection of enum value name assigner controls for
 * the default source.
 */
using System.Collections.ObjectModel;
using PRIRORA.UIFramework.Assigner;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup.Interfaces
{
    public interface IHasMonitorSectionMonitorSource : IHasMonitorSource
    {
        ReadOnlyObservableCollection<GenericEnumValueNameAssignerControlViewModel> DefaultSource { get; set; }
    }
}
