using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    /// <summary>
    /// Holds the digital input and output channels, grouped both singly and in consecutive pairs,
    /// and tracks which channel of each direction is selected for editing.
    /// </summary>
    public class DigitalChannelsViewModel : ContainerViewModel, IAesChannelsVm
    {
        private IChannelVm selectedInputChannel;
        private IChannelVm selectedOutputChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="DigitalChannelsViewModel" /> class as a view model
        /// containing digital audio input and output channel data.
        /// </summary>
        /// <param name="digitalInputCount">Count of digital input channels.</param>
        /// <param name="digitalOutputCount">Count of digital output channels.</param>
        public DigitalChannelsViewModel(ushort digitalInputCount, ushort digitalOutputCount)
        {
            // Channel numbers are 1-based, so a count of 4 gives channels 1 to 4, while the
            // collection itself is 0-based; a count of 0 gives an empty collection.
            var inputs = new ObservableCollection<IChannelVm>(Enumerable.Range(1, digitalInputCount)
                .Select(_ => new DigitalInputChannelViewModel {ChannelNumber = _}));
            // The read-only wrapper exposes the list without letting callers add or remove
            // channels after construction.
            AesInputs = new ReadOnlyObservableCollection<IChannelVm>(inputs);

            var outputs = new ObservableCollection<IChannelVm>(Enumerable.Range(1, digitalOutputCount)
                .Select(_ => new DigitalOutputChannelViewModel {ChannelNumber = _}));
            AesOutputs = new ReadOnlyObservableCollection<IChannelVm>(outputs);

            AddChildren(inputs.Cast<DigitalInputChannelViewModel>());
            AddChildren(outputs.Cast<DigitalOutputChannelViewModel>());

            // Integer division drops an odd last channel: 5 inputs give 2 pairs, and that fifth
            // channel belongs to no pair.
            var inputPairs = new ObservableCollection<IChannelPairVm>(Enumerable.Range(1, digitalInputCount / 2)
                .Select(CreateNewDigitalInputChannelPairViewModel));

            // AesInputs must be assigned before this point, because each pair is built by indexing
            // into it while the ObservableCollection constructor enumerates the query.
            AesInputPairs = new ReadOnlyObservableCollection<IChannelPairVm>(inputPairs);

            // As with inputs, an odd output count leaves the last output channel unpaired.
            var outputPairs = new ObservableCollection<IChannelPairVm>(Enumerable.Range(1, digitalOutputCount / 2)
                .Select(CreateNewDigitalOutputChannelPairViewModel));

            AesOutputPairs = new ReadOnlyObservableCollection<IChannelPairVm>(outputPairs);

            // The casts hold only because every element was created as the concrete pair type just
            // above.
            AddChildren(inputPairs.Cast<DigitalInputChannelPairViewModel>());
            AddChildren(outputPairs.Cast<DigitalOutputChannelPairViewModel>());
        }

        #region Public Properties

        /// <summary>
        /// Gets the <see cref="ReadOnlyObservableCollection{T}" /> of <see cref="IChannelVm" />
        /// representing the audio digital input channels.
        /// 0-based access.
        /// </summary>
        [AssignableComponent(@"AesInputs")]
        public ReadOnlyObservableCollection<IChannelVm> AesInputs { get; private set; }

        /// <summary>
        /// Gets the <see cref="ReadOnlyObservableCollection{T}"/> of <see cref="IChannelVm"/>
        /// representing the audio digital output channels.
        /// </summary>
        [AssignableComponent(@"AesOutputs")]
        public ReadOnlyObservableCollection<IChannelVm> AesOutputs { get; private set; }

        /// <summary>
        /// Gets the <see cref="ReadOnlyObservableCollection{T}"/> of <see cref="IChannelPairVm"/>
        /// representing the audio digital input channels.
        /// 0-based access.
        /// </summary>
        [AssignableComponent(@"AesInputPairs")]
        public ReadOnlyObservableCollection<IChannelPairVm> AesInputPairs { get; private set; }

        /// <summary>
        /// Gets the <see cref="ReadOnlyObservableCollection{T}"/> of <see cref="IChannelPairVm"/>
        /// representing the audio digital output channels.
        /// </summary>
        [AssignableComponent(@"AesOutputPairs")]
        public ReadOnlyObservableCollection<IChannelPairVm> AesOutputPairs { get; private set; }

        public IChannelVm SelectedInputChannel
        {
            get { return selectedInputChannel; }
            set
            {
                // Setting the same instance again raises no change notification.
                if (value == selectedInputChannel) return;
                selectedInputChannel = value;
                OnPropertyChanged(nameof(SelectedInputChannel));
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get { return selectedOutputChannel; }
            set
            {
                if (value == selectedOutputChannel) return;
                selectedOutputChannel = value;
                OnPropertyChanged(nameof(SelectedOutputChannel));
            }
        }
        #endregion


        /// <summary>
        /// Selects the first input or the first output if they are greater than 0 in length.
        /// </summary>
        /// <param name="isInput">Determines if select first input channel or not.</param>
        /// <param name="isOutput">Determines if select first output channel or not.</param>
        public void SelectFirstAvailableChannel(bool isInput, bool isOutput)
        {
            // An empty AesInputs leaves the selection null rather than throwing.
            if (isInput)
                SelectedInputChannel = AesInputs?.FirstOrDefault();

            if (isOutput)
                SelectedOutputChannel = AesOutputs?.FirstOrDefault();
        }


        #region private method

        /// <summary>
        /// Pair i is 1-based and takes channels at indexes 2i-2 and 2i-1, so pair 1 gets indexes 0
        /// and 1 (channels 1 and 2), and pair 3 gets indexes 4 and 5.
        /// </summary>
        private DigitalInputChannelPairViewModel CreateNewDigitalInputChannelPairViewModel(int i)
        {
            return new DigitalInputChannelPairViewModel(AesInputs[i * 2 - 2], AesInputs[i * 2 - 1]) {Index = i};
        }

        private DigitalOutputChannelPairViewModel CreateNewDigitalOutputChannelPairViewModel(int i)
        {
            return new DigitalOutputChannelPairViewModel(AesOutputs[i * 2 - 2], AesOutputs[i * 2 - 1]) {Index = i};
        }
        #endregion privat method
    }
}
