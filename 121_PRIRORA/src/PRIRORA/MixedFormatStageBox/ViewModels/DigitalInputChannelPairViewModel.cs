/*
 * Wraps two existing channel view models as one digital input pair and adds a single SrcInput
 * switch of its own. Enabled starts true and raises change notification only when its value
 * actually changes.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
using ConditionType = global::MixedFormatStageBox.ViewModels.DigitalInputPairAssignableControlAttribute;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    /// <summary>
    /// A <see cref="ContainerViewModel"/> representing the
    /// a Digital Input Pair.
    /// </summary>
    [ScopeNamePrefix(@"DigitalInputPair.")]
    public class DigitalInputChannelPairViewModel : ContainerViewModel, IInputChannelPairVm
    {
        private bool enabled;

        /// <summary>
        /// The two channels are only referenced, not added as children; SrcInput is the only child
        /// this pair registers.
        /// </summary>
        public DigitalInputChannelPairViewModel(IChannelVm first, IChannelVm second)
        {
            enabled = true;
            AddChildren(
                SrcInput = new LedSwitchAssignerControlViewModel()
            );

            First = first;
            Second = second;
        }

        #region ViewModel

        /// <summary>
        /// Set by the creator after construction; the channel container assigns the 1-based pair
        /// number, so pair 1 holds channels 1 and 2.
        /// </summary>
        [ScopeIndexSpecifierProperty]
        public int Index { get; set; }

        [ConditionType(@"SrcInput")]
        public LedSwitchAssignerControlViewModel SrcInput { get; private set; }

        #endregion ViewModel

        #region IChannelPairVm

        public IChannelVm First { get; private set; }

        public IChannelVm Second { get; private set; }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Returning early on an equal value keeps Enabled from raising PropertyChanged
                // when nothing has changed.
                if (enabled == value) return;
                enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        #endregion IChannelPairVm
    }
}
