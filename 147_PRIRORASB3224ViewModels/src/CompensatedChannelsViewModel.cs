/*
 * Defines the container view model for the device's input channels. The constructor creates one
 * CompensatedAnalogueInputChannelViewModel per analogue input, numbered from 1, and exposes them
 * through a read-only Inputs collection. The same instances are also passed to AddChildren.
 * Outputs and ClearAllChannelAttentions are always null. The selection properties only raise
 * notifications when their value actually changes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_32_24.ViewModels
{
    public class CompensatedChannelsViewModel : ContainerViewModel, IChannelsVm, IHasChannelSignalLevels, 
        IHasChannelAttentions
    {
        /// <summary>
        /// With the default count of 0, Enumerable.Range yields nothing, so Inputs is empty. A
        /// negative count makes Enumerable.Range throw ArgumentOutOfRangeException. For example, a
        /// count of 3 creates channels 1, 2 and 3.
        /// </summary>
        public CompensatedChannelsViewModel(int analogueInputCount = 0)
        {
            AddChildren(AnySignalClipped = new LedAssignerControlViewModel(),
                        AnyAttentionEngaged = new LedAssignerControlViewModel());
            ObservableCollection<IChannelVm> listOfItems =
                new ObservableCollection<IChannelVm>(
                        Enumerable.Range(1, analogueInputCount).Select(channelNumber => ((IChannelVm)
                            new CompensatedAnalogueInputChannelViewModel
                            {
                                ChannelNumber = channelNumber
                            })));
            // The read-only wrapper shares listOfItems, so Inputs exposes exactly the channels
            // built here.
            Inputs = new ReadOnlyObservableCollection<IChannelVm>(listOfItems);

            // Each item was created as CompensatedAnalogueInputChannelViewModel, so this cast
            // cannot fail.
            AddChildren(listOfItems.Cast<CompensatedAnalogueInputChannelViewModel>());
        }//end: constructor

        public LedSwitchAssignerControlViewModel ClearAllChannelAttentions => null;

        [AssignableControl("AnySignalClipped", "PRIRORA.SB_32_24.CompensatedDeviceParameterId.AnySignalClipped")]
        public LedAssignerControlViewModel AnySignalClipped { get; private set; }

        [AssignableControl("AnyAttentionEngaged", "PRIRORA.SB_32_24.CompensatedDeviceParameterId.AnyAttentionEngaged")]
        public LedAssignerControlViewModel AnyAttentionEngaged { get; private set; }

        [AssignableComponent("Inputs")]
        public ReadOnlyObservableCollection<IChannelVm> Inputs { get; private set; }

        public ReadOnlyObservableCollection<IChannelVm> Outputs => null;  

        public IChannelVm SelectedInputChannel
        {
            get { return selectedInputChannel; }
            set
            {
                // Comparison is by reference on the interface, so setting the same instance again
                // raises no PropertyChanged.
                if (value == selectedInputChannel)
                {
                    return;
                }
                selectedInputChannel = value;

                OnPropertyChanged("SelectedInputChannel");
            }
        }
        private IChannelVm selectedInputChannel;

        public IChannelVm SelectedOutputChannel
        {
            get { return selectedOutputChannel; }
            set
            {
                if (value == selectedOutputChannel)
                {
                    return;
                }
                selectedOutputChannel = value;

                OnPropertyChanged("SelectedOutputChannel");
            }
        }
        private IChannelVm selectedOutputChannel;

        /// <summary>
        /// This method only ever clears a selection, never sets one. The input selection is cleared
        /// only when both isInput and reset are true. The output selection is cleared whenever
        /// isOutput is true, whatever reset is.
        /// </summary>
        public void SetSelectedChannel(bool isInput, bool isOutput, bool reset)
        {
            if (isInput && reset)
            {
                SelectedInputChannel = null;
            }

            if (isOutput)
            {
                SelectedOutputChannel = null;
            }
        }
    }
}
