/*
 * Builds a numbered list of input channel view models, registers them as children of this
 * container and exposes them read-only, along with the current input and output channel
 * selections. Outputs is always null, so SetSelectedChannel can only ever put null into the output
 * selection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.RedNetStageBox.ViewModels
{
    public class ChannelsViewModel : ContainerViewModel, IChannelsVm
    {
        readonly ReadOnlyObservableCollection<IChannelVm> _inputs;

        public ChannelsViewModel(int analogueInputCount = 0)
        {
            // Numbers start at 1, not 0: a count of 8 gives channels 1 to 8, and the default count
            // of 0 gives an empty list.
            var inputs = new ObservableCollection<IChannelVm>(Enumerable.Range(1, analogueInputCount).Select(v => new InputChannelViewModel { ChannelNumber = v }));
            // The wrapper is built over the same collection, so callers of Inputs see these
            // channels but cannot add or remove any.
            _inputs = new ReadOnlyObservableCollection<IChannelVm>(inputs);
            // The same instances also become container children; the Cast is needed because the
            // collection is typed by the interface.
            AddChildren(inputs.Cast<InputChannelViewModel>());
        }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IChannelVm> Inputs => _inputs;

        public ReadOnlyObservableCollection<IChannelVm> Outputs => null;

        IChannelVm _selectedInputChannel;

        public IChannelVm SelectedInputChannel
        {
            get => _selectedInputChannel;
            set
            {
                // For interface types == compares references, so assigning the same channel again
                // raises no change notification.
                if (_selectedInputChannel == value)
                    return;

                _selectedInputChannel = value;
                this.OnPropertyChanged(nameof(SelectedInputChannel));
            }
        }

        IChannelVm _selectedOutputChannel;

        public IChannelVm SelectedOutputChannel
        {
            get => _selectedOutputChannel;
            set
            {
                if (_selectedOutputChannel == value)
                    return;

                _selectedOutputChannel = value;
                this.OnPropertyChanged(nameof(SelectedOutputChannel));
            }
        }

        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset)
        {
            // Reset clears the selection; otherwise the first channel is chosen, which is null for
            // an empty list.
            if (isInput)
                SelectedInputChannel = reset ? null : Inputs?.FirstOrDefault();
            if (isOutput)
                SelectedOutputChannel = reset ? null : Outputs?.FirstOrDefault();
        }
    }
}
