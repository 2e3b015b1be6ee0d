/*
 * Gives input channel drivers a two-argument constructor and reports the analogue input channel
 * ownership domain, which the sealed override keeps subclasses from changing.
 */
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;

namespace DanteStageBox.Driver
{
	internal abstract partial class InputChannelDriverBase : AudioInputChannel, ITransmittedChannel
	{
		#region Initiate and tear-down

		/// <summary>
		/// Passes both arguments unchanged to the three-argument constructor, supplying false as
		/// the third.
		/// </summary>
		protected InputChannelDriverBase(Slot captionSet, int urlInitialized) :
			this(captionSet, urlInitialized, false)
		{
		}
		#endregion
		#region Hardware presence

		/// <inheritdoc />
		public sealed override DomainId? OwnershipDomainId => DomainId.AnalogueInputChannel;
		#endregion
	} // class InputChannelDriverBase
} // namespace DanteStageBox.Driver
