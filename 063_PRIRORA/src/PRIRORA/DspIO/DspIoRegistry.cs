using System;
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.IONet.CoreComponents;
using PRIRORA.IONet.Domains;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;
using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.DspIO
{
	/// <summary>
	/// Handles the storage of dsp controller objects.
	///
	/// Implements <see cref="RoutableIORegistry{TSource,TDest}" />.
	///
	/// Implements <see cref="IMatchesStreamsToAddresses" />.
	/// </summary>
	public sealed class DspIoRegistry : RoutableIORegistry<IDspSource, IDspDest>, IMatchesStreamsToAddresses
	{
		/// <summary>The <see cref=" DspIoRegistry " /> singleton instance.</summary>
		private static readonly Lazy<DspIoRegistry> lazyInstance = new Lazy<DspIoRegistry>(() => new DspIoRegistry());

		private readonly DomainsManager domainsManager;
		private readonly Registry<IDspSource> sources;
		private readonly Registry<IDspDest> dests;

		internal DspIoRegistry() : base(Signals.Audio)
		{
			// Both registries below are built with this manager, so it must be set before them.
			this.domainsManager = CoreComponentsImporter.DomainsManager;

			this.sources = new Registry<IDspSource>(this.DomainsManager);
			this.dests = new Registry<IDspDest>(this.DomainsManager);

			// Registers the instance while still inside the constructor, so the matcher holds it
			// before Lazy returns it.
			StreamToAddressMatcher.RegisterStreamToAddressMatcher(this);
		}

		/// <summary>The <see cref=" DspIoRegistry " /> singleton instance.</summary>
		public static DspIoRegistry Instance => lazyInstance.Value;

		internal DomainsManager DomainsManager => this.domainsManager;

		/// <inheritdoc />
		public override Registry<IDspSource> Sources => this.sources;

		/// <inheritdoc />
		public override Registry<IDspDest> Dests => this.dests;

		/// <inheritdoc />
		public Boolean IsStreamUsingAddress(Stream stream, Address address)
		{
			// Check out-type streams.
			if (stream is IStreamsOut txStream)
			{
				// Find the controller representing the destination ...
				var txController = DspAudioSlotAssignmentRegistry.Dests.GetStreamedAudioDest(txStream);
				// ... find the controller registered at the supplied address ...
				var txCtlAddress = this.Dests.GetByAddress(address);
				// ... see if they are the same.
				if (txController != null && txController.Equals(txCtlAddress))
				{
					return true;
				}
			}

			// Check in-type streams.
			if (stream is IStreamsIn rxStream)
			{
				// Find the controller representing the source ...
				var rxController = DspAudioSlotAssignmentRegistry.Sources.GetStreamedAudioSource(rxStream);
				// ... find the controller registered at the supplied address ...
				var rxCtlAddress = this.Sources.GetByAddress(address);
				// ... see if they are the same.
				if (rxController != null && rxController.Equals(rxCtlAddress))
				{
					return true;
				}
			}

			return false;
		}
	}
}
