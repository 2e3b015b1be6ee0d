/*
 * Receives the Dante status push and turns it into two pieces of state: whether Dante is fitted,
 * kept here, and the sample rate, kept in the SampleRateStatus base. Only messages from the active
 * DSP connection count; the raw indicator is converted through
 * DanteIndicatorState.TryGetSampleRate, and an indicator with no sample rate is logged and leaves
 * both values unchanged.
 */
using System;
using AudioEngine;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioEngineLib.IO
{
    public class DanteSampleRatePushHandler : SampleRateStatus
    {
        private const int DanteIsFittedAndSrcMessageId = 55;

        private bool isFitted;
        private readonly DspConnections dspConnections;




        internal DanteSampleRatePushHandler(DspConnections dspConnections)
        {
            PriroraAssert.Assert(dspConnections != null, "dspConnections != null");

            this.dspConnections = dspConnections;
            dspConnections.RegisterHandler(DanteIsFittedAndSrcMessageId, ProcessDanteStatus);
        }




        private static readonly SeverityTraceSource traceSource =
            new SeverityTraceSource("DanteSampleRatePushHandler",
                                    System.Diagnostics.SourceLevels.Information);




        /// <summary>
        /// The setter ignores writes of the current value, so DanteIsFittedChanged fires and is
        /// traced only on real changes.
        /// </summary>
        public bool DanteIsFitted
        {
            get { return isFitted; }
            set
            {
                if (isFitted == value)
                {
                    return;
                }
                
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, (int)TraceEvent.General, "Setting \"IsFitted\" to {0}", value);
                isFitted = value;
                
                RaiseDanteIsFittedChanged();
            }
        }




        private void ProcessDanteStatus(RxMessage message)
        {
            if (!dspConnections.MessageSourceIsActiveConnection(message.ResolveMenuItem))
            {
                return;
            }

            // N.B.: This message contains more than just the sample rate, so we can't use the standard sample
            // rate-receiving machinery.
            int indicator = (int)message.ReadInt();
            var indicatorState = (DanteIndicatorState)indicator;

            SampleRate sampleRate;
            // An indicator of 0 can set DanteIsFitted to false only if TryGetSampleRate accepts
            // it; otherwise the method returns here first.
            if (!indicatorState.TryGetSampleRate(out sampleRate))
            {
                traceSource.TraceEvent(
                    System.Diagnostics.TraceEventType.Error,
                    (int)TraceEvent.General,
                    "Received unsupported raw Live Dante Expansion sample rate {0}.",
                    indicator);

                return;
            }

            traceSource.TraceEvent(
                System.Diagnostics.TraceEventType.Information,
                (int)TraceEvent.General,
                "Received Live Dante Expansion sample rate {0}.",
                sampleRate);

            DanteIsFitted = (indicator != 0); // zero means Dante not fitted on card
            // Set after DanteIsFitted, so a DanteIsFittedChanged listener still sees the previous
            // sample rate.
            SampleRate = sampleRate;
        }




        /// <summary>
        /// Raised from the DanteIsFitted setter on the message handling path, when the indicator
        /// switches between zero and non-zero.
        /// </summary>
        public event EventHandler DanteIsFittedChanged;

        private void RaiseDanteIsFittedChanged()
        {
            EventHandler handler = DanteIsFittedChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
