/*
 * Holds a device's fixed lists of input and output channels and tracks which input and which
 * output is selected. The constructor builds both lists once from the given counts, wraps them
 * read-only and adds every channel as a child. Setting a selection raises a property-changed
 * notification only when a different object is assigned. SetSelectedChannel only clears
 * selections.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    [ScopeNamePrefix("AudioChannels.")]
    public class AxientAudioChannelsViewModel : ContainerViewModel, IChannelsVm
    {
        readonly ReadOnlyObservableCollection<IChannelVm> inputs;
        readonly ReadOnlyObservableCollection<IChannelVm> outputs;
        IChannelVm selectedInputChannel;
        IChannelVm selectedOutputChannel;

        public AxientAudioChannelsViewModel(int numInputs, int numOutputs)
        {            
            // Channels are numbered from 1; numInputs 4 gives channels 1, 2, 3 and 4. A count of 0
            // gives an empty list, and a negative count makes Enumerable.Range throw. The
            // read-only wrapper stops callers from adding or removing channels.
            inputs = new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(System.Linq.Enumerable.Range(1, numInputs).Select(n => new AxientAudioInputChannelViewModel(){ ChannelNumber = n }).ToArray()));
            outputs = new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(System.Linq.Enumerable.Range(1, numOutputs).Select(n => new AxientAudioOutputChannelViewModel(){ ChannelNumber = n }).ToArray()));

            // The lists are typed by the interface, so the items are cast back to their concrete
            // types for AddChildren. The casts cannot fail because the lists were filled with
            // exactly these types just above.
            AddChildren(Inputs.Cast<AxientAudioInputChannelViewModel>());
            AddChildren(Outputs.Cast<AxientAudioOutputChannelViewModel>());
        }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IChannelVm> Inputs => inputs;

        [AssignableComponent("Outputs")]
        public ReadOnlyObservableCollection<IChannelVm> Outputs => outputs;

        public IChannelVm SelectedInputChannel
        {
            get => selectedInputChannel;
            set
            {
                // The comparison is by reference, so assigning the same channel again raises no
                // notification. Null is accepted and clears the selection.
                if (ReferenceEquals(value, selectedInputChannel)) return;
                selectedInputChannel = value;
                OnPropertyChanged();
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get => selectedOutputChannel;
            set
            {
                if (ReferenceEquals(value, selectedOutputChannel)) return;
                selectedOutputChannel = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Never selects a channel. When reset is false nothing changes. For example, (true, false,
        /// true) clears only the input selection, and (true, true, true) clears both.
        /// </summary>
        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset)
        {
            if (isInput && reset)
                SelectedInputChannel = null;
            
            if (isOutput && reset)
                SelectedOutputChannel = null;
        }
    }
}
