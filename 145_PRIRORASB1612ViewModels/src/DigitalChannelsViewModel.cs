using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// The SB 16.12's AES inputs and outputs, numbered from 1, and the stereo pairs of neighbouring channels (1/2,
    /// 3/4, ...) they travel in; an odd last channel is in no pair.
    /// </summary>
    public class DigitalChannelsViewModel : ContainerViewModel, IAesChannelsVm
    {
        private IChannelVm selectedInputChannel;
        private IChannelVm selectedOutputChannel;

        public DigitalChannelsViewModel(int digitalInputCount, int digitalOutputCount)
        {
            var inputs = Enumerable.Range(1, digitalInputCount).Select(number => new DigitalInputChannelViewModel { ChannelNumber = number }).ToArray();
            var outputs = Enumerable.Range(1, digitalOutputCount).Select(number => new DigitalOutputChannelViewModel { ChannelNumber = number }).ToArray();
            AesInputs = new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(inputs));
            AesOutputs = new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(outputs));
            AesInputPairs = Pairs(AesInputs);
            AesOutputPairs = Pairs(AesOutputs);
            AddChildren(inputs);
            AddChildren(outputs);
        }

        private static ReadOnlyObservableCollection<IChannelPairVm> Pairs(ReadOnlyObservableCollection<IChannelVm> channels) =>
            new ReadOnlyObservableCollection<IChannelPairVm>(new ObservableCollection<IChannelPairVm>(
                Enumerable.Range(0, channels.Count / 2).Select(pair => new DigitalChannelPairViewModel(channels[pair * 2], channels[pair * 2 + 1]))));

        [AssignableComponent("AesInputs")]
        public ReadOnlyObservableCollection<IChannelVm> AesInputs { get; private set; }

        [AssignableComponent("AesOutputs")]
        public ReadOnlyObservableCollection<IChannelVm> AesOutputs { get; private set; }

        public ReadOnlyObservableCollection<IChannelPairVm> AesInputPairs { get; private set; }

        public ReadOnlyObservableCollection<IChannelPairVm> AesOutputPairs { get; private set; }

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

        /// <summary>Selects the first channel of each direction asked for (none when it has no channels).</summary>
        public void SelectFirstAvailableChannel(bool isInput, bool isOutput)
        {
            if (isInput)
                SelectedInputChannel = AesInputs.FirstOrDefault();
            if (isOutput)
                SelectedOutputChannel = AesOutputs.FirstOrDefault();
        }
    }
}
