using System.Collections.ObjectModel;

using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    /// <summary>
    /// Per-channel switches plus one flag that tells whether switching is enabled at all.
    /// </summary>
    public interface IHasChannelSwitches
    {
        //Channel switch enabled flags collection wrapped in a viewmodel
        IChannelSwitchesVm ChannelSwitches { get; }

        // Channel Switch Enabled
        LedAssignerControlViewModel ChannelSwitchesEnabled { get; }
    }

    //Wrapper viewmodel for channel switches
    public interface IChannelSwitchesVm
    {
        /// <summary>
        /// Holds inputs only. Outputs have no switch.
        /// </summary>
        ReadOnlyObservableCollection<IChannelSwitchVm> Inputs { get; }
    }

    //ViewModel for each channel switch
    public interface IChannelSwitchVm
    {
        /// <summary>
        /// Per-channel enable switch.
        /// </summary>
        LedSwitchAssignerControlViewModel Enabled { get; }
    }
}
