/*
 * Pairs three LED switch controls with the Global view model and the current tag, trigger and bus
 * view models. The switches choose whether to use the global source tags, the global source paths
 * and the global destination paths.
 */
using PRIRORA.ViewModel.ConsoleConfig;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.Utils;
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup.Interfaces
{
    public interface IHasGlobalOverride
    {
        LedSwitchAssignerControlViewModel UseGlobalSourceTags { get; set; }
        LedSwitchAssignerControlViewModel UseGlobalSourcePaths { get; set; }
        LedSwitchAssignerControlViewModel UseGlobalDestPaths { get; set; }

        PathLiveGlobalViewModel Global { get; set; }
        PathLiveTriggerTagsViewModel CurrentSourceTags { get; set; }
        PathLiveTriggersViewModel CurrentSourcePaths { get; set; }
        PathLiveBussesViewModel CurrentDestPaths { get; set; }
    }
}
