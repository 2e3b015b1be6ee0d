using System;
using PRIRORA.AudioEngineLib.Misc;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioServer.SystemCapabilities
{
    /// <summary>
    /// The sample rate the audio server's system runs at (reached through <c>Singleton&lt;SystemSampleRate&gt;</c>;
    /// the DSP engine is started with it and reads it). 48 kHz, the rate the settings viewers assume until told
    /// otherwise.
    /// </summary>
    public sealed class SystemSampleRate : ISystemSampleRateProvider
    {
        private SystemSampleRate()
        {
        }

        public SampleRate CurrentSampleRate { get; private set; } = SampleRate.Rate48KHZ;

        /// <summary>Never raised: the rate is fixed while the server runs.</summary>
        public event EventHandler CurrentSampleRateChanged
        {
            add { }
            remove { }
        }
    }
}
