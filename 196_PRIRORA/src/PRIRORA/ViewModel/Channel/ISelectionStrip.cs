/*
 * Describes a selectable strip with a settable manager link, a select switch and a touch flag.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Channel
{
    public interface ISelectionStrip
    {
        ISelectionManager SelectionManager { get; set; }
        LedSwitchAssignerControlViewModel SelectSwitch { get; }
        bool HasTouches { get; }
    }
}
