/*
 * Holds a device's analogue input and output channels plus three device-wide controls, all created
 * and registered as children in the constructor. The channel lists are sized by the given counts,
 * numbered from 1 and wrapped read-only, so their membership is fixed after construction. It also
 * tracks one selected input and one selected output channel, raising property change only when the
 * selection actually changes; SetSelectedChannel can clear either selection or both.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_32_24.ViewModels
{
    // ReSharper disable UnusedAutoPropertyAccessor.Global
    public class ChannelsViewModel : ContainerViewModel,
        IChannelsVm,
        IHasChannelAttentions,
        IHasChannelSignalLevels
    {
        #region Construction

        public ChannelsViewModel(int analogueInputCount = 0, int analogueOutputCount = 0)
        {
            AddChildren(
                AnySignalClipped = new LedAssignerControlViewModel(),
                ClearAllChannelAttentions = new LedSwitchAssignerControlViewModel(),
                AnyAttentionEngaged = new LedAssignerControlViewModel());

            // ChannelNumber runs from 1, so analogueInputCount 2 gives channels 1 and 2; a count
            // of 0 leaves the list empty.
            var analogueInputs =
                new ObservableCollection<IChannelVm>(
                    Enumerable.Range(1, analogueInputCount).Select(analogueInput => new AnalogueInputChannelViewModel
                        { ChannelNumber = analogueInput }));
            Inputs = new ReadOnlyObservableCollection<IChannelVm>(analogueInputs);

            var analogueOutputs =
                new ObservableCollection<IChannelVm>(
                    Enumerable.Range(1, analogueOutputCount)
                        .Select(analogueOutput => new AnalogueOutputChannelViewModel { ChannelNumber = analogueOutput }));
            Outputs = new ReadOnlyObservableCollection<IChannelVm>(analogueOutputs);

            // Channels are registered as children only after both read-only lists are built; the
            // casts hold because each list contains only the concrete type created above.
            AddChildren(analogueInputs.Cast<AnalogueInputChannelViewModel>());
            AddChildren(analogueOutputs.Cast<AnalogueOutputChannelViewModel>());
        }

        #endregion

        #region Data

        private IChannelVm _selectedInputChannel;
        private IChannelVm _selectedOutputChannel;

        #endregion

        #region Properties

        [AssignableControl("AnySignalClipped", "PRIRORA.SB_32_24.DeviceParameterId.AnySignalClipped")]
        public LedAssignerControlViewModel AnySignalClipped { get; private set; }

        [AssignableControl("AttentionClearAll", "PRIRORA.SB_32_24.DeviceParameterId.AttentionClearAll")]
        public LedSwitchAssignerControlViewModel ClearAllChannelAttentions { get; private set; }

        [AssignableControl("AnyAttentionEngaged", "PRIRORA.SB_32_24.DeviceParameterId.AnyAttentionEngaged")]
        public LedAssignerControlViewModel AnyAttentionEngaged { get; private set; }

        [AssignableComponent("Inputs")] public ReadOnlyObservableCollection<IChannelVm> Inputs { get; private set; }

        [AssignableComponent("Outputs")] public ReadOnlyObservableCollection<IChannelVm> Outputs { get; private set; }

        #endregion

        #region IChannelsVm

        public IChannelVm SelectedInputChannel
        {
            get => _selectedInputChannel;
            set
            {
                // Comparison is by reference on the interface, so reassigning the same channel
                // raises no notification.
                if (value == _selectedInputChannel) return;
                _selectedInputChannel = value;
                OnPropertyChanged();
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get => _selectedOutputChannel;
            set
            {
                if (value == _selectedOutputChannel) return;
                _selectedOutputChannel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Clearing happens only when reset is true, and then for each side whose flag is set:
        /// isInput and isOutput both true clears both selections, while reset false leaves them
        /// untouched whatever the other flags. No path here sets a non-null selection.
        /// </summary>
        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset)
        {
            if (isInput)
            {
                if (reset)
                {
                    SelectedInputChannel = null;
                }
            }

            if (isOutput && reset)
            {
                SelectedOutputChannel = null;
            }
        }

        #endregion
    }
}
