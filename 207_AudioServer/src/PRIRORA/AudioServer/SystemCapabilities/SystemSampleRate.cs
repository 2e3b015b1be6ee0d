using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioServer.SystemCapabilities
{
    /// <summary>
    /// The sample rate the audio server's system runs at (reached through <c>Singleton&lt;SystemSampleRate&gt;</c>;
    /// the DSP engine is started with it). 48 kHz, the rate the settings viewers assume until told otherwise.
    /// </summary>
    public sealed class SystemSampleRate
    {
        private SystemSampleRate()
        {
        }

        public SampleRate CurrentSampleRate { get; private set; } = SampleRate.Rate48KHZ;
    }
}
