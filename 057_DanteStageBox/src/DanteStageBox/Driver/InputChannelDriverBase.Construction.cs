// The rest of the analogue input channel base: the constructor that its two-argument constructor
// and the compensated input's call, which the first commit's partial class names but does not hold.
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IONet.Domains;

using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace DanteStageBox.Driver
{
	internal abstract partial class InputChannelDriverBase
	{
		/// <summary>
		/// An analogue input of the slot; a compensated input's domains carry the " (Compensated)"
		/// suffix, so the box's compensated copy of a channel is told apart from the channel itself.
		/// </summary>
		protected InputChannelDriverBase(Slot slot, int channel, bool compensated)
			: base(compensated
				? (IProvidesChannelDomains)new CompensatedAudioChannelDomainsBuilder(slot, channel, 1, IoStyle.Input)
				: new AudioChannelDomainsBuilder(slot, channel, 1, IoStyle.Input))
		{
		}
	}
}
