using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using System;
using System.Collections.Generic;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.MidiIO
{
    /// <summary>
    /// Destination endpoint: whatever routed sources deliver is sent to hardware first and then
    /// raised as DetectedMessage.
    /// </summary>
    public abstract class OutputDriverBase : IDisposable, IMidiDest
    {
        /// <summary>
        ///     The index of this output
        /// </summary>
        private readonly int m_index;

        /// <summary>
        ///     The private summer for this driver
        /// </summary>
        private SourceSummer<IMidiSource, MidiInputEventArgs> m_sourceSummer;

        /// <summary>
        ///     The content changing event
        /// </summary>
        private EventHandler<MidiInputEventArgs> m_detectedMessage;

        protected readonly SeverityTraceSource Trace;

        /// <summary>
        ///     Initialize this driver
        /// </summary>
        /// <param name="index">The index of this output</param>
        /// <param name="trace"></param>
        protected OutputDriverBase(int index, SeverityTraceSource trace)
        {
            m_index = index;
            Trace = trace;
            // Created in the constructor; it becomes null only after Dispose(true).
            SourceSummer = new MidiSourceSummer();
            SourceSummer.DetectedActivity += f_HandleActivity;
        }

        /// <summary>
        ///     The summer that delivers MIDI from routed sources to this output
        /// </summary>
        public SourceSummer<IMidiSource, MidiInputEventArgs> SourceSummer
        {
            get => m_sourceSummer;
            private set => m_sourceSummer = value;
        }

        /// <summary>
        ///     Raised when messages from or in this object are detected
        /// </summary>
        public event EventHandler<MidiInputEventArgs> DetectedMessage
        {
            add
            {
                EventHandler<MidiInputEventArgs>
                    midiInputEventArgs;
                // Compare-and-swap loop: retry if another thread changed the delegate after it was
                // read.
                EventHandler<MidiInputEventArgs>
                    value2 = m_detectedMessage;

                do
                {
                    midiInputEventArgs = value2;

                    EventHandler<MidiInputEventArgs>
                        value3 =
                            (EventHandler<MidiInputEventArgs>)Delegate.Combine(midiInputEventArgs, value);

                    value2 = System.Threading.Interlocked.CompareExchange(ref m_detectedMessage, value3, midiInputEventArgs);
                }
                while (value2 != midiInputEventArgs);
            }

            // ReSharper disable once DelegateSubtraction
            remove
            {
                EventHandler<MidiInputEventArgs>
                    midiInputEventArgs;
                // Same retry loop as add so concurrent changes are never lost.
                EventHandler<MidiInputEventArgs>
                    value2 = m_detectedMessage;

                do
                {
                    midiInputEventArgs = value2;
                    EventHandler<MidiInputEventArgs>
                        value3 = (EventHandler<MidiInputEventArgs>)Delegate.Remove(midiInputEventArgs, value);

                    value2 = System.Threading.Interlocked.CompareExchange(ref m_detectedMessage, value3, midiInputEventArgs);
                }
                while (value2 != midiInputEventArgs);
            }
        }

        /// <summary>
        ///     Fires the <see cref="DetectedMessage" /> event, if needed.
        /// </summary>
        /// <param name="e">The <see cref="MidiInputEventArgs" /> instance containing the event data.</param>
        protected void OnDetectedMessage(MidiInputEventArgs e)
        {
            m_detectedMessage?.Invoke(this, e);
        }

        private void f_HandleActivity(object sender, LegActivityEventArgs<MidiInputEventArgs> e)
        {
            // Hardware output happens before listeners are notified, so an exception in a subclass
            // send stops the notification.
            SendMessageToHardware((e.Activity.Data as MidiMessage)!);

            OnDetectedMessage(e.Activity);
        }

        int IIndexed<int>.Index => m_index;

        /// <summary>
        ///     Handy name to display
        /// </summary>
        string IRoutable.RouteName => "Output";

        /// <summary>
        ///     Routing position for this object
        /// </summary>
        RoutingAssignerArgs.RoutingPoint IRoutable.RoutingPoint => RoutingAssignerArgs.RoutingPoint.Destinations;

        /// <summary>
        ///     Send the specified MIDI message to the relevant hardware.
        /// </summary>
        /// <param name="midiMessage">Midi message to send.</param>
        protected abstract void SendMessageToHardware(MidiMessage midiMessage);

        #region IDisposable Members

        /// <summary>
        ///     Dispose of this object's resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        ///     Dispose of this object's resources.
        /// </summary>
        /// <param name="canDisposeManagedResources">
        ///     true to dispose of the managed and unmanaged resources, false to dispose of the unmanaged
        ///     resources (only this base class' resources).
        /// </param>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            // When false, nothing is released here because the summer is a managed object.
            if (canDisposeManagedResources)
            {
                var summer = SourceSummer;
                if (summer != null)
                {
                    // Unhook before disposing so no message reaches hardware after teardown
                    // starts.
                    summer.DetectedActivity -= f_HandleActivity;
                    summer.Dispose();
                }

                SourceSummer = null;
            }
        }

        #endregion
    }
}
