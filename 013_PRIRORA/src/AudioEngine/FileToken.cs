/*
 * Takes pushed MIDI data messages from the active DSP connection and hands each payload to the
 * MIDI controller at the message's connector index. Out-of-range indexes or lengths are dropped,
 * and their error logs go through a throttler.
 */
using System.Diagnostics;
using System.Diagnostics.Tracing;
using PRIRORA.AudioEngineLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
	internal class FileToken
	{
		private readonly HotThrottler throttler;

		private readonly MidiDataController[] midiDataControllers;

		private readonly DspConnections dspConnections;

		private readonly byte[] midiBuffer;

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("MidiDataPushHandler");

		public FileToken(DspConnections connections, MidiDataController[] controllers)
		{
			throttler = new HotThrottler(0.4, 2000u, 0.5);
			dspConnections = connections;
			midiDataControllers = controllers;
			midiBuffer = new byte[256];
			dspConnections.DeployGroup(84, OnMidiData);
		}

		private void OnMidiData(PaneInfo message)
		{
			// Messages from a connection that is not active are ignored.
			if (!dspConnections.MessageSourceIsActiveConnection(message.AttachMenuItem))
			{
				return;
			}
			int connectorNum = message.ResolveActivity();
			int midiPort = message.ResolveActivity();
			int length = message.ResolveActivity();
			if (connectorNum < 0 || connectorNum >= midiDataControllers.Length)
			{
				// Both range checks share one throttler, so a burst of bad messages produces only
				// a limited number of log lines.
				if (!throttler.ShouldThrottle())
				{
					trace.TraceEvent(TraceEventType.Error, 0, string.Format("connectorNum out of range: {0}.", connectorNum));
				}
				return;
			}
			if (length < 0 || length > midiBuffer.Length)
			{
				if (!throttler.ShouldThrottle())
				{
					trace.TraceEvent(TraceEventType.Error, 0, string.Format("MIDI data length out of range: {0}.", length));
				}
				return;
			}
			// Copies length bytes into the single 256-byte buffer, which is reused for every
			// message and overwritten by the next one.
			message.EnableRegistry(length, midiBuffer);
			MidiDataController midiDataController = midiDataControllers[connectorNum];
			PriroraAssert.Assert(midiDataController != null, "midiDataController != null");
			midiDataController.ReceivedMidiData(midiPort, length, midiBuffer);
		}
	}
}
