using System;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Adapts a <see cref="SampleRateStatus"/> to a <see cref="IHasSampleRate"/>. Needed because the DeviceIODevice
    /// class is separate from the I/O engine classes, so that the same <see cref="SampleRateStatus"/> can exist in
    /// both places.
    /// </summary>
    public sealed class SampleRateStatusProvider : IHasSampleRate, IDiagnosticComponent
    {
        readonly string title;
        readonly SampleRateStatus sampleRateStatus;

        public SampleRateStatusProvider(SampleRateStatus sampleRateStatus, string title)
        {
            // The handler subscribed here is never removed in the shown code, so the
            // SampleRateStatus keeps this provider reachable for as long as the status lives.
            this.title = title;
            this.sampleRateStatus = sampleRateStatus;
            this.sampleRateStatus.SampleRateChanged += this.HandleSampleRateChanged;
        }

        public PRIRORA.NetworkTypes.SampleRate SampleRate
        {
            get
            {
                // While the status has no rate, this returns the default SampleRate instead of
                // throwing. Callers cannot tell "unknown" apart from a default rate.
                var sampleRate = this.sampleRateStatus.SampleRate;
                return sampleRate.HasValue ? sampleRate.Value : default(PRIRORA.NetworkTypes.SampleRate);
            }
        }

        public event EventHandler<SampleRateEventArgs> SampleRateChanged;

        private void OnSampleRateChanged(SampleRateEventArgs e)
        {
            // The handler is copied to a local first, so a subscriber that detaches between the
            // null check and the call cannot cause a null invocation.
            var handler = this.SampleRateChanged;
            if (handler != null) handler(this, e);
        }

        private void HandleSampleRateChanged(object sender, SampleRateEventArgs e)
        {
            // The event args are forwarded unchanged, but the sender becomes this provider rather
            // than the status.
            this.OnSampleRateChanged(e);
        }

        #region IDiagnosticComponent Members

        /// <summary>
        /// Gets the system name.
        /// </summary>
        /// <value>The system name.</value>
        public string SystemName
        {
            get { return this.title; }
        }

        /// <summary>
        /// Gets the name of the user friendly.
        /// </summary>
        /// <value>The name of the user friendly.</value>
        public string UserFriendlyName
        {
            get { return this.title; }
        }

        #endregion
    }
}
