/*
 * Holds the ownership controls for a single GPO: the owner name label, the local ownership state
 * and its LED switch, all created and added as children in the constructor. These three mirror the
 * first three controls of the device-wide ownership model but are tagged as GPI output controls.
 */
using PRIRORA.DanteStageBoxGUI.ViewModels.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework.Assigner;

// ReSharper disable once CheckNamespace
namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public sealed class GpoOwnershipViewModel : ContainerViewModel, IOwnership
    {
        public GpoOwnershipViewModel() => AddChildren(
            OwnerName = new LabelDisplayViewModel(),
            LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
            LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());

        [AssignableGpiOutputControl("OwnerName")]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [AssignableGpiOutputControl("LocalOwnership")]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        [AssignableGpiOutputControl("LocalOwnershipSwitch", "LocalOwnership.Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
    }
}
