/*
 * Represents one channel switch input. Its constructor creates an LED switch, registers it as a
 * child and stores it in Enabled, which the assigner attribute ties to the input's enable
 * parameter. Index is set by the owning collection and marks which input this instance is.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("ChannelSwitchInput.")]
    public class ChannelSwitchInputViewModel : ContainerViewModel, IChannelSwitchVm
    {
        #region Construction

        public ChannelSwitchInputViewModel() => AddChildren(Enabled = new LedSwitchAssignerControlViewModel());

        #endregion

        #region Data

        private LedSwitchAssignerControlViewModel _enabled;

        #endregion

        #region Properties

        [ScopeIndexSpecifierProperty] public int Index { get; set; }

        [AssignableControl("Enabled", "PRIRORA.SB_32_24.ChannelSwitchInputParameterId.Enable")]
        public LedSwitchAssignerControlViewModel Enabled
        {
            get => _enabled;
            private set => _enabled = value;
        }

        #endregion
    }
}
