/*
 * Exposes AES input and output channels both one by one and as pairs, plus the selected channel on
 * each side. SelectFirstAvailableChannel takes one flag per side to choose which selection it
 * affects.
 */
using System.Collections.ObjectModel;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{

	public interface IHasAesChannels
	{
		//ViewModels for each channel
		IAesChannelsVm AesChannels { get; }
	}

	public interface IAesChannelsVm
	{
		//ViewModels for each channel
		ReadOnlyObservableCollection<IChannelVm> AesInputs { get; }
		ReadOnlyObservableCollection<IChannelVm> AesOutputs { get; }

		ReadOnlyObservableCollection<IChannelPairVm> AesInputPairs { get; }
		ReadOnlyObservableCollection<IChannelPairVm> AesOutputPairs { get; }

		IChannelVm SelectedInputChannel { get; set; }
		IChannelVm SelectedOutputChannel { get; set; }
		void SelectFirstAvailableChannel(bool isInput, bool isOutput);
	}
}
