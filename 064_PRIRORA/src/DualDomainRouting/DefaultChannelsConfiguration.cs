using PRIRORA.DualDomainRouting;
using PRIRORA.NetworkTypes;

namespace DualDomainRouting
{
	/// <summary>Represents a default <see cref="RoutingAssignerArgs.IoStyle"/> channels configuration
	/// with <see cref="ChannelCount"/> and <see cref="StartingChannelOffset"/> left at 0.</summary>
	internal class DefaultChannelsConfiguration : ISpecifiesDualDomainChannelsConfiguration
	{
		/// <summary>Provides a singleton instance (created on first request).</summary>
		private static readonly System.Lazy<DefaultChannelsConfiguration> instance = new System.Lazy<DefaultChannelsConfiguration>();
		/// <summary>
		/// Lazy creation is thread-safe by default, so all callers share one instance.
		/// </summary>
		public static DefaultChannelsConfiguration Instance => instance.Value;

		/// <summary>The number of channels configured in the <see cref="RoutingAssignerArgs.IoStyle"/>.</summary>
		public ushort ChannelCount => channelCount;
		/// <summary>
		/// Never assigned, so it is always zero; the default configuration asks for no channels.
		/// </summary>
		private readonly ushort channelCount;

		public ushort StartingChannelOffset => startingChannelOffset;	//We'll start at 0, thanks.
		/// <summary>
		/// Also never assigned and always zero, so channel selection starts at the first channel.
		/// </summary>
		private readonly ushort startingChannelOffset;
	}
}
