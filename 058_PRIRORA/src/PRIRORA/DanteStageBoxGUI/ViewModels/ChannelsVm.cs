/*
 * Holds the channel side of a device view model: three LED-style status and switch controls, plus
 * fixed, numbered input and output channel lists, all handed to the container's AddChildren. The
 * constructor builds everything once, and afterwards the channel lists cannot change. The only
 * mutable state is the selected input and selected output channel. Both raise property-change
 * notifications and can be cleared through SetSelectedChannel.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    /// <summary>
    /// Provides access to all audio channels on the device.
    /// </summary>
    public class ChannelsVm : ContainerViewModel, IChannelsVm, IHasChannelAttentions, IHasChannelSignalLevels
    {
        /// <summary>
        /// Backing fields for properties whose setters are private; apart from the two selection
        /// fields, each is assigned only in the constructor.
        /// </summary>
        private LedAssignerControlViewModel _anySignalClipped;
        private LedSwitchAssignerControlViewModel _clearAllChannelAttentions;
        private LedAssignerControlViewModel _anyAttentionEngaged;
        private ReadOnlyObservableCollection<IChannelVm> _inputs;
        private ReadOnlyObservableCollection<IChannelVm> _outputs;
        private IChannelVm _selectedInputChannel;
        private IChannelVm _selectedOutputChannel;

        /// <summary>
        /// Both counts default to 0, which gives empty Inputs and Outputs; a negative count makes
        /// Enumerable.Range throw ArgumentOutOfRangeException before any channel is created.
        /// </summary>
        public ChannelsVm(int inputCount = 0, int outputCount = 0)
        {
            // Each argument is a property assignment, so the new control is stored in its property
            // and that same instance is passed on as a child.
            AddChildren(
                AnySignalClipped = new LedAssignerControlViewModel(),
                ClearAllChannelAttentions = new LedSwitchAssignerControlViewModel(),
                AnyAttentionEngaged = new LedAssignerControlViewModel()
            );

            // Channels are numbered from 1, so an inputCount of 16 yields ChannelNumber 1 through
            // 16. The inner ObservableCollection is not kept anywhere, so the read-only wrapper's
            // contents stay fixed after construction.
            Inputs = new ReadOnlyObservableCollection<IChannelVm>(
                new ObservableCollection<IChannelVm>
                (Enumerable.Range(1, inputCount).Select(i => new InputChannelVm
                {
                    ChannelNumber = i
                }).ToArray()));
            Outputs = new ReadOnlyObservableCollection<IChannelVm>(
                new ObservableCollection<IChannelVm>
                (Enumerable.Range(1, outputCount).Select(i => new OutputChannelVm
                {
                    ChannelNumber = i
                }).ToArray()));

            // Cast walks the stored collections, so the children added are the very instances
            // exposed through Inputs and Outputs; the casts succeed because every element was
            // created as InputChannelVm or OutputChannelVm.
            AddChildren(Inputs.Cast<InputChannelVm>());
            AddChildren(Outputs.Cast<OutputChannelVm>());
        }

        [AssignableDeviceControlAttribute("AnySignalClipped")]
        public LedAssignerControlViewModel AnySignalClipped
        {
            get
            {
                return _anySignalClipped;
            }
            private set
            {
                _anySignalClipped = value;
            }
        }

        [AssignableDeviceControlAttribute("ClearAllAttentions", "AttentionClearAll")]
        public LedSwitchAssignerControlViewModel ClearAllChannelAttentions
        {
            get
            {
                return _clearAllChannelAttentions;
            }
            private set
            {
                _clearAllChannelAttentions = value;
            }
        }

        [AssignableDeviceControlAttribute("AnyAttentionEngaged")]
        public LedAssignerControlViewModel AnyAttentionEngaged
        {
            get
            {
                return _anyAttentionEngaged;
            }
            private set
            {
                _anyAttentionEngaged = value;
            }
        }

        /// <summary>
        /// Gets or sets the selected input channel (selected from the Inputs collection).
        /// </summary>
        public IChannelVm SelectedInputChannel
        {
            get
            {
                return _selectedInputChannel;
            }
            set
            {
                // This is a reference comparison on the interface, so assigning the channel
                // already selected, or null when nothing is selected, raises no notification.
                if (value == _selectedInputChannel) return;
                _selectedInputChannel = value;
                OnPropertyChanged("SelectedInputChannel");
            }
        }
        /// <summary>
        /// Gets or sets the selected output channel (selected from the Outputs collection).
        /// </summary>
        public IChannelVm SelectedOutputChannel
        {
            get
            {
                return _selectedOutputChannel;
            }
            set
            {
                if (value == _selectedOutputChannel) return;
                _selectedOutputChannel = value;
                OnPropertyChanged("SelectedOutputChannel");
            }
        }

        /// <summary>
        /// Clears the selected input and/or output channel when a reset is requested.
        /// </summary>
        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset)
        {
            // Nothing happens unless reset is true; with reset true, each flag that is true clears
            // its selection, e.g. (true, false, true) clears only the input selection.
            if (isInput && reset) SelectedInputChannel = null;
            if (isOutput && reset) SelectedOutputChannel = null;
        }

        /// <summary>
        /// A collection of all input channels on the device.
        /// </summary>
        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IChannelVm> Inputs
        {
            get
            {
                return _inputs;
            }
            private set
            {
                _inputs = value;
            }
        }

        /// <summary>
        /// A collection of all output channels on the device.
        /// </summary>
        [AssignableComponent("Outputs")]
        public ReadOnlyObservableCollection<IChannelVm> Outputs
        {
            get
            {
                return _outputs;
            }
            private set
            {
                _outputs = value;
            }
        }
    }
}
