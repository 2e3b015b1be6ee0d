/*
 * Creates the AES digital input and output channels, numbered from 1, and registers them as
 * children of this container. It then groups consecutive channels into pair view models that hold
 * the same channel instances as the single-channel lists. Input pairs also take a switch from the
 * supplied switches view model. It tracks one selected input and one selected output channel and
 * raises a change notification when either actually changes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.UIFramework;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using JetBrains.Annotations;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    public class DigitalChannelsViewModel : ContainerViewModel, IAesChannelsVm
    {
        private IChannelVm _selectedInput;
        private IChannelVm _selectedOutput;

        public DigitalChannelsViewModel(int digitalInputCount, int digitalOutputCount, [NotNull] IChannelSwitchesVm switches)
        {
            // Enumerable.Range(1, count) gives channel numbers 1..count. A count of 0 gives an
            // empty list, and a negative count throws ArgumentOutOfRangeException.
            this.AesInputs = new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(Enumerable.Range(1, digitalInputCount).Select((i) => new DigitalInputChannelViewModel() { ChannelNumber = i})));
            this.AesOutputs = new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(Enumerable.Range(1, digitalOutputCount).Select((i) => new DigitalOutputChannelViewModel() { ChannelNumber = i})));
            // The Cast succeeds because the lists built above hold only
            // DigitalInputChannelViewModel and DigitalOutputChannelViewModel instances.
            AddChildren(this.AesInputs.Cast<DigitalInputChannelViewModel>());
            AddChildren(this.AesOutputs.Cast<DigitalOutputChannelViewModel>());

            // Pair index runs from 1 to count/2 and takes list positions 2*index-2 and 2*index-1.
            // For example, pair 3 uses positions 4 and 5 (channels 5 and 6) and
            // switches.Inputs[2]. With an odd count such as 5, only 2 pairs are made and channel 5
            // stays unpaired. switches.Inputs needs at least count/2 entries, and the collection
            // constructor enumerates it here.
            var aesInputPairs = new ObservableCollection<IChannelPairVm>
            (
                Enumerable.Range(1, digitalInputCount / 2).Select((index) => new DigitalInputChannelPairViewModel(
                        AesInputs[index * 2 - 2],
                        AesInputs[index * 2 - 1],
                        switches.Inputs[index-1],
                        24)
                    {
                        Index =index
                    }
                )
            );

            this.AesInputPairs = new ReadOnlyObservableCollection<IChannelPairVm>(aesInputPairs);

            // Output pairs get no switch and no Index, so Index keeps whatever the pair class sets
            // by default.
            var aesOutputPairs = new ObservableCollection<IChannelPairVm>
            (
                Enumerable.Range(1, digitalOutputCount / 2).Select((index) => new DigitalOutputChannelPairViewModel(
                        AesOutputs[index * 2 - 2],
                        AesOutputs[index * 2 - 1]))
            );

            this.AesOutputPairs = new ReadOnlyObservableCollection<IChannelPairVm>(aesOutputPairs);

            // Pairs are added as children after the single channels they wrap.
            AddChildren(this.AesInputPairs.Cast<DigitalInputChannelPairViewModel>());
            AddChildren(this.AesOutputPairs.Cast<DigitalOutputChannelPairViewModel>());
        }

        #region Implementation of IAesChannelsVm
        [AssignableComponent("AesInputs")]
        public ReadOnlyObservableCollection<IChannelVm> AesInputs { get; private set; }

        [AssignableComponent("AesOutputs")]
        public ReadOnlyObservableCollection<IChannelVm> AesOutputs { get; private set; }

        [AssignableComponent("AesInputPairs")]
        public ReadOnlyObservableCollection<IChannelPairVm> AesInputPairs { get; private set; }

        [AssignableComponent("AesOutputPairs")]
        public ReadOnlyObservableCollection<IChannelPairVm> AesOutputPairs { get; private set; }

        public IChannelVm SelectedInputChannel
        {
            get => _selectedInput;
            set
            {
                // The check compares references, so assigning the already selected channel raises
                // no notification.
                if (value == _selectedInput)
                {
                    return;
                }

                _selectedInput = value;
                OnPropertyChanged(nameof(SelectedInputChannel));
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get => _selectedOutput;
            set
            {
                if (value == _selectedOutput)
                {
                    return;
                }

                _selectedOutput = value;
                OnPropertyChanged(nameof(SelectedOutputChannel));
            }
        }

        /// <summary>
        /// The two flags act independently. An empty channel list makes FirstOrDefault return null,
        /// which clears that selection and raises a notification if something was selected before.
        /// </summary>
        public void SelectFirstAvailableChannel(bool isInput, bool isOutput)
        {
            if (isInput)
            {
                SelectedInputChannel = AesInputs?.FirstOrDefault();
            }

            if (isOutput)
            {
                SelectedOutputChannel = AesOutputs?.FirstOrDefault();
            }
        }

        #endregion
    }
}
