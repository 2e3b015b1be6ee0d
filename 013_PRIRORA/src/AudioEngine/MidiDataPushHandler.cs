/*
 * Receives MIDI data pushed from the active DSP and hands it to the controller for the given
 * connector. Each message holds a connector number, a daisy-chain index and a byte length,
 * followed by the bytes. A bad connector number or length is logged through one shared throttler
 * and the message is dropped. Accepted bytes are copied into one reusable buffer, which is passed
 * with the length to MidiDataController.ReceivedMidiData.
 */
namespace AudioEngine
{
    using System.Diagnostics;
    using PRIRORA.AudioEngineLib;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    internal class MidiDataPushHandler
    {
        private const int MidiReceiveCommand = 84;
        private const int MaxMidiMessageSize = 256;

        private readonly MidiDataController[] controllers;
        private readonly DspConnections connections;
        /// <summary>
        /// One buffer is reused for every message, so a controller should read only messageLength
        /// bytes, and the contents change on the next receive.
        /// </summary>
        private readonly byte[] messageData = new byte[MaxMidiMessageSize];
        private readonly HotThrottler errorThrottler;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MidiDataPushHandler");

        public MidiDataPushHandler(DspConnections connections, MidiDataController[] controllers)
        {
            // One throttler serves both range checks, so a burst of either error kind also limits
            // logging of the other.
            this.errorThrottler = new HotThrottler(warningTime: 0.4, maxTimeMs: 2000, cooldownTime: 0.5);

            this.connections = connections;
            this.controllers = controllers;

            this.connections.RegisterHandler(MidiReceiveCommand, new Connection.StubInfo(this.OnMidiReceive));
        }

        private void OnMidiReceive(RxMessage rxMsg)
        {
            if (!this.connections.MessageSourceIsActiveConnection(rxMsg.ResolveMenuItem))
            {
                //cannot do anything with midi messages from a non-active DSP
                return;
            }

            int connectorNum = rxMsg.ReadInt();
            int daisyChainIndex = rxMsg.ReadInt();
            int messageLength = rxMsg.ReadInt();

            // Valid connector numbers run from 0 to controllers.Length - 1; with 4 controllers, 4
            // is rejected.
            if (connectorNum < 0 || connectorNum >= this.controllers.Length)
            {
                if (!this.errorThrottler.ShouldThrottle())
                {
                    s_trace.TraceEvent(
                        TraceEventType.Error, 
                        0, 
                        string.Format("connectorNum out of range: {0}.", connectorNum));
                }
                return;
            }

            // Lengths from 0 up to the 256-byte buffer size are accepted; 257 or a negative value
            // is rejected before any bytes are read.
            if (messageLength < 0 || messageLength > this.messageData.Length)
            {
                if (!this.errorThrottler.ShouldThrottle())
                {
                    s_trace.TraceEvent(
                        TraceEventType.Error, 
                        0, 
                        string.Format("messageLength out of range: {0}.", messageLength));
                }
                return;
            }

            rxMsg.ReadBytes(messageLength, this.messageData);

            MidiDataController controller = this.controllers[connectorNum];

            // Entries in the controllers array may be null, and the assert flags one that is.
            PriroraAssert.Assert(controller != null, "midiDataController != null");

            controller.ReceivedMidiData(daisyChainIndex, messageLength, this.messageData);
        }
    }
}
