/*
 * Builds fixed sets of numbered input and output channel view models and exposes them as read-only
 * collections. It also tracks which input channel and which output channel is currently selected.
 * The counts passed to the constructor fix the size of both collections for the object's lifetime,
 * and SetSelectedChannel can clear either selection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    [ScopeNamePrefix("AudioChannels.")]
    public class ULXD4_AudioChannelsViewModel : ContainerViewModel, IChannelsVm
    {
        /// <summary>
        /// Created once in the constructor and never replaced; the read-only wrapper stops callers
        /// from adding or removing channels.
        /// </summary>
        private readonly ReadOnlyObservableCollection<IChannelVm> _inputs;
        private readonly ReadOnlyObservableCollection<IChannelVm> _outputs;

        private IChannelVm _selectedInputChannel;
        private IChannelVm _selectedOutputChannel;

        public ULXD4_AudioChannelsViewModel(int numInputs, int numOutputs)
        {
            // Channel numbers start at 1, so numInputs = 3 gives channels 1, 2 and 3; zero gives
            // an empty list, and a negative count makes Enumerable.Range throw.
            _inputs = new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(Enumerable.Range(1, numInputs)
                .Select(i => new ULXD4_AudioInputChannelViewModel { ChannelNumber = i })
                .ToArray()));

            _outputs = new ReadOnlyObservableCollection<IChannelVm>(new ObservableCollection<IChannelVm>(Enumerable.Range(1, numOutputs)
                .Select(i => new ULXD4_AudioOutputChannelViewModel { ChannelNumber = i })
                .ToArray()));

            // These casts always succeed because every element was created as the concrete type in
            // the lines above.
            AddChildren(Inputs.Cast<ULXD4_AudioInputChannelViewModel>());
            AddChildren(Outputs.Cast<ULXD4_AudioOutputChannelViewModel>());
        }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IChannelVm> Inputs => _inputs;

        [AssignableComponent("Outputs")]
        public ReadOnlyObservableCollection<IChannelVm> Outputs => _outputs;

        public IChannelVm SelectedInputChannel
        {
            get { return _selectedInputChannel; }
            set
            {
                // Interface references compare by reference, so assigning the same channel object
                // again raises no change notification.
                if (value == _selectedInputChannel) return;
                _selectedInputChannel = value;
                OnPropertyChanged("SelectedInputChannel");
            }
        }

        public IChannelVm SelectedOutputChannel
        {
            get { return _selectedOutputChannel; }
            set
            {
                if (value == _selectedOutputChannel) return;
                _selectedOutputChannel = value;
                OnPropertyChanged("SelectedOutputChannel");
            }
        }

        /// <summary>
        /// Only clears selections and never selects a channel; if reset is false, or both flags are
        /// false, nothing changes.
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
