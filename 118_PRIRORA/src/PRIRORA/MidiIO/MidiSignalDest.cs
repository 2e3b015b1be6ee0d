/*
 * Receives MIDI routed from sources and republishes it to its own subscribers. The constructor
 * creates a private MidiSourceSummer and hooks its DetectedActivity event, so each message the
 * summer reports passes through f_HandleActivity, is wrapped in fresh MidiInputEventArgs and is
 * raised as DetectedMessage. Subscriptions to DetectedMessage are updated with lock-free
 * compare-and-swap loops. Dispose unhooks and disposes the summer before the base class is
 * disposed.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.MidiIO
{
    public class MidiSignalDest : FixedConfigurationIO,
        IMidiDest
    {
        /// <summary>
        ///     The total number of MIDI inputs
        /// </summary>
        public const int ComponentCount = 1;

        private SourceSummer<IMidiSource, MidiInputEventArgs> m_sourceSummer;

        /// <summary>
        ///     Create new instance
        /// </summary>
        /// <param name="index">The index of this MIDI input </param>
        public MidiSignalDest(int index)
            : base(index, ComponentCount)
        {
            SourceSummer = new MidiSourceSummer();
            // This subscription is removed again in Dispose, before the summer is disposed.
            SourceSummer.DetectedActivity += f_HandleActivity;
        }

        string IRoutable.RouteName =>
            "Input " + Index;

        /// <summary>
        ///     The private summer for this source
        /// </summary>
        public SourceSummer<IMidiSource, MidiInputEventArgs> SourceSummer
        {
            get => m_sourceSummer;

            private set => m_sourceSummer = value;
        }

        /// <summary>
        ///     Returns the physical position in the signal path where this endpoint is assigned
        /// </summary>
        public RoutingAssignerArgs.RoutingPoint RoutingPoint =>
            RoutingAssignerArgs.RoutingPoint.Origins;

        private EventHandler<MidiInputEventArgs> m_detectedMessage;

        /// <summary>
        ///     Raised when messages from or in this object are detected
        /// </summary>
        public event EventHandler<MidiInputEventArgs> DetectedMessage
        {
            add
            {
                EventHandler<MidiInputEventArgs> midiInputEventArgs;
                EventHandler<MidiInputEventArgs> value2 = m_detectedMessage;

                do
                {
                    midiInputEventArgs = value2;

                    EventHandler<MidiInputEventArgs>
                        value3 = (EventHandler<MidiInputEventArgs>)
                            Delegate.Combine(midiInputEventArgs, value);

                    // CompareExchange stores value3 only if the field still holds the delegate
                    // read at the start of this pass; otherwise it returns the newer delegate and
                    // the loop retries with it, so a handler added concurrently on another thread
                    // is not lost.
                    value2 = Interlocked.CompareExchange(ref m_detectedMessage, value3, midiInputEventArgs);
                } while (value2 != midiInputEventArgs);
            }

            // ReSharper disable once DelegateSubtraction
            remove
            {
                EventHandler<MidiInputEventArgs> midiInputEventArgs;
                EventHandler<MidiInputEventArgs> value2 = m_detectedMessage;

                do
                {
                    midiInputEventArgs = value2;
                    EventHandler<MidiInputEventArgs> value3 = (EventHandler<MidiInputEventArgs>)
                        Delegate.Remove(midiInputEventArgs, value);

                    value2 = Interlocked.CompareExchange(ref m_detectedMessage, value3, midiInputEventArgs);
                } while (value2 != midiInputEventArgs);
            }
        }

        /// <summary>
        ///     Raise the <see cref="DetectedMessage" /> event
        /// </summary>
        /// <param name="e"></param>
        private void OnDetectedMessage(MidiInputEventArgs e)
        {
            // Copying to a local keeps the null check and the call on the same delegate even if
            // the last handler is removed on another thread in between.
            EventHandler<MidiInputEventArgs>
                handler = m_detectedMessage;

            handler?.Invoke(this, e);
        }

        private void f_HandleActivity(object sender, LegActivityEventArgs<MidiInputEventArgs> e)
        {
            // Data of MidiInputEventArgs always returns the MidiMessage it wraps, so the cast
            // yields that message.
            OnDetectedMessage(new MidiInputEventArgs((e.Activity.Data as MidiMessage)!));
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            try
            {
                // When disposing is false, the summer is left alone, but the finally block still
                // runs base.Dispose.
                if (!disposing)
                {
                    return;
                }

                var summer = SourceSummer;
                if (summer != null)
                {
                    summer.DetectedActivity -= f_HandleActivity;
                    summer.Dispose();
                }

                // Clearing the property makes a repeated Dispose skip the summer block.
                SourceSummer = null;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
