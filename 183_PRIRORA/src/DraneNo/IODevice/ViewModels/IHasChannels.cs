using System.Collections.ObjectModel;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    /* Implemented by modules that have channel capability.
     * Provides access to a wrapper view model for channels belonging to both inputs and outputs.
     */
    public interface IHasChannels
	{
		//Wrapper viewmodel for Inputs and Outputs collections
		IChannelsVm Channels { get; }
	}

	//Wrapper viewmodel for Inputs and Outputs collections
	public interface IChannelsVm
	{
		// lists of IChannelVm for Inputs and Outputs
		ReadOnlyObservableCollection<IChannelVm> Inputs { get; }
		/// <summary>
		/// Both collections are read-only to callers. The implementer owns how they change.
		/// </summary>
		ReadOnlyObservableCollection<IChannelVm> Outputs { get; }

		//The selected channel for inputs and outputs
		IChannelVm SelectedInputChannel { get; set; }
		/// <summary>
		/// Either selection may be set independently of the other.
		/// </summary>
		IChannelVm SelectedOutputChannel { get; set; }

		// used when changing device channels
		void SetSelectedChannel(bool isInput, bool isOutput, bool reset = false);
	}

	//Interface for each IChannel
	public interface IChannelVm
	{
		/// <summary>
		/// Settable so that a channel view model can be renumbered when the device's channels
		/// change.
		/// </summary>
		int ChannelNumber { get; set; }
		LabelDisplayViewModel Name { get; }
		ValueDisplayStringViewModel Label { get; }
		/// <summary>
		/// Switch that resets the channel label.
		/// </summary>
		LedSwitchAssignerControlViewModel ResetLabel { get; }
	}
}
