using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// The SB 16.12's analogue channels: its inputs and its outputs, each numbered from 1 as the box numbers them.
    /// </summary>
    public class ChannelsViewModel : ContainerViewModel, IChannelsVm
    {
        private IChannelVm selectedInputChannel;
        private IChannelVm selectedOutputChannel;

        public ChannelsViewModel(int analogueInputCount, int analogueOutputCount)
        {
            var inputs = Enumerable.Range(1, analogueInputCount).Select(number => new AnalogueInputChannelViewModel { ChannelNumber = number }).ToArray();
            var outputs = Enumerable.Range(1, analogueOutputCount).Select(number => new AnalogueOutputChannelViewModel { ChannelNumber = number }).ToArray();
            Inputs = new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(inputs));
            Outputs = new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(outputs));
            AddChildren(inputs);
            AddChildren(outputs);
        }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IChannelVm> Inputs { get; private set; }

        [AssignableComponent("Outputs")]
        public ReadOnlyObservableCollection<IChannelVm> Outputs { get; private set; }

        public IChannelVm SelectedInputChannel
        {
            get { return selectedInputChannel; }
            set
            {
                if (value == selectedInputChannel) return;
                selectedInputChannel = value;
                OnPropertyChanged();
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get { return selectedOutputChannel; }
            set
            {
                if (value == selectedOutputChannel) return;
                selectedOutputChannel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When the device's channels change: each flagged selection is cleared, but only on a reset.
        /// </summary>
        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset = false)
        {
            if (isInput && reset)
                SelectedInputChannel = null;
            if (isOutput && reset)
                SelectedOutputChannel = null;
        }
    }
}
