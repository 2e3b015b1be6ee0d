/*
 * View model for a compensated device's channel set. It builds one input channel view model per
 * input, numbered from one, and registers them and two summary LEDs as container children. It also
 * tracks the selected input and output channel, raising a property change only when the selection
 * changes. SetSelectedChannel is the path for clearing those selections.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using System.Collections.ObjectModel;
using PRIRORA.UtilsLib;
using System.Linq;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public class CompensatedChannelsVm : ContainerViewModel, IChannelsVm, IHasChannelAttentions, IHasChannelSignalLevels
    {
        /// <summary>
        /// inputCount fixes the size of Inputs for the object's lifetime, because the collection is
        /// read-only and no member here adds or removes channels afterwards.
        /// </summary>
        public CompensatedChannelsVm(int inputCount)
        {
            AddChildren(AnySignalClipped = new LedAssignerControlViewModel());
            AddChildren(AnyAttentionEngaged = new LedAssignerControlViewModel());

            // Enumerable.Range(1, inputCount) yields 1 to inputCount, so 8 inputs are numbered 1
            // to 8; a count of 0 gives an empty list, and a negative count throws
            // ArgumentOutOfRangeException.
            Inputs = new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(
                Enumerable.Range(1, inputCount)
                    .Select(channelNumber => new CompensatedInputChannelVm { ChannelNumber = channelNumber })
                    .ToArray()));
            // The cast succeeds because every element was created as CompensatedInputChannelVm
            // just above; this registers each channel as a child alongside the two LEDs.
            AddChildren(Inputs.Cast<CompensatedInputChannelVm>());
        }

        [AssignableCompensatedDeviceControlAttribute("AnySignalClipped")]
        public LedAssignerControlViewModel AnySignalClipped { get; private set; }

        public LedSwitchAssignerControlViewModel ClearAllChannelAttentions => null;

        [AssignableCompensatedDeviceControlAttribute("AnyAttentionEngaged")]
        public LedAssignerControlViewModel AnyAttentionEngaged { get; private set; }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IChannelVm> Inputs { get; private set; }

        public ReadOnlyObservableCollection<IChannelVm> Outputs => null;

        public IChannelVm SelectedInputChannel
        {
            get { return _selectedInputChannel; }

            set
            {
                // Comparison is by reference on the interface, so assigning the same instance
                // again raises no notification.
                if (value == _selectedInputChannel)
                    return;

                _selectedInputChannel = value;
                OnPropertyChanged(nameof(SelectedInputChannel));
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get { return _selectedOutputChannel; }

            set
            {
                if (value == _selectedOutputChannel)
                    return;

                _selectedOutputChannel = value;
                OnPropertyChanged(nameof(SelectedOutputChannel));
            }
        }

        /// <summary>
        /// Input selection is cleared only when both isInput and reset are true, while output
        /// selection is cleared whenever isOutput is true: (true, true, false) clears only the
        /// output, and (true, false, false) changes nothing.
        /// </summary>
        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset)
        {
            if (isInput && reset)
                SelectedInputChannel = null;

            if (isOutput)
                SelectedOutputChannel = null;
        }

        private IChannelVm _selectedInputChannel;
        private IChannelVm _selectedOutputChannel;
    }
}
