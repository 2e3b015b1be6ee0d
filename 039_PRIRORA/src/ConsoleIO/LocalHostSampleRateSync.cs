using System.ComponentModel.Composition;
using PRIRORA.ConsoleIO;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace ConsoleIO
{
    /// <summary>
    /// MEF component that keeps the local host's sample rate in step with the console's.
    /// </summary>
	[Export(typeof(IServerBootstrapComponent))]
	internal sealed class LocalHostSampleRateSync : ServerBootstrapComponent
	{
        /// <summary>
        /// Construct using MEF.
        /// </summary>
        [ImportingConstructor]
        private LocalHostSampleRateSync()
		{
			// The local host is read once; later provider changes are not followed.
			m_localHost = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost;

			//Listen for sample rate changes and alter properties in our LocalHost instance.
			ConsoleSampleRateStatus.Instance.SampleRateChanged += OnSampleRateChanged;

			// Applies the current rate at construction, since the event fires only on later
			// changes.
			OnUpdateSampleRate();
		}

		/// <summary>
		/// Sets the Model's Local Host to use the same sample rate as the rest of the core.
		/// </summary>
		private void OnUpdateSampleRate()
		{
			// A null sample rate becomes the default value 0 rather than leaving the previous rate
			// in place.
			m_localHost.AudioSampleRate = PRIRORA.ConsoleIO.ConsoleSampleRateStatus.Instance.SampleRate.GetValueOrDefault();
		}

		private void OnSampleRateChanged(object sender, PRIRORA.IODevice.SampleRateEventArgs e)
		{
			OnUpdateSampleRate();
		}

		private readonly PRIRORA.IONet.Domains.Host m_localHost;
	}
}
