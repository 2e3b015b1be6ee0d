/*
 * Builds a fixed, read-only list of channel switch inputs, each created once at construction,
 * numbered and registered as a child.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    public class ChannelSwitchesViewModel : ContainerViewModel,
        IChannelSwitchesVm
    {
        #region Construction

        public ChannelSwitchesViewModel(int inputCount = 0)
        {
            // Indexes start at 1, so inputCount 3 gives inputs 1, 2 and 3, and the default 0 gives
            // an empty list; a negative count makes Enumerable.Range throw.
            var channelSwitchInputs =
                new ObservableCollection<IChannelSwitchVm>(Enumerable.Range(1, inputCount)
                    .Select(channelSwitchInput => new ChannelSwitchInputViewModel {Index = channelSwitchInput}));
            Inputs = new ReadOnlyObservableCollection<IChannelSwitchVm>(channelSwitchInputs);
            // The cast always succeeds because every item was created as
            // ChannelSwitchInputViewModel above.
            AddChildren(channelSwitchInputs.Cast<ChannelSwitchInputViewModel>());
        }

        #endregion

        #region Properties

        [AssignableComponent("Inputs")] public ReadOnlyObservableCollection<IChannelSwitchVm> Inputs { get; private set; }

        #endregion
    }
}
