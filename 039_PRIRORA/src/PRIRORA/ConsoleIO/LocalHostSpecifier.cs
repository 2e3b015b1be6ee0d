using System.ComponentModel.Composition;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConsoleIO
{
	/// <summary>
	/// Specifies the system's local host environment.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(ISpecifiesLocalHostEnvironment))]
	public sealed class LocalHostSpecifier : ISpecifiesLocalHostEnvironment
	{
		/// <summary>
		/// Construct using MEF
		/// </summary>
		[ImportingConstructor]
		private LocalHostSpecifier()
		{
			// The host ID is captured at construction and never refreshed.
			m_localHostId = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost.Address.HostID;
		}

		/// <summary>
		/// Gets the hosts ID.
		/// </summary>
		public HostID LocalHostId => m_localHostId;

        /// <summary>
        /// Gets the sample rate's local host status.
        /// </summary>
        public SampleRateStatus SampleRateStatus => ConsoleSampleRateStatus.Instance;

        /// <summary>
        /// Set only by the constructor, so LocalHostId returns the same value for the life of the
        /// instance.
        /// </summary>
        private readonly HostID m_localHostId;
	}
}
