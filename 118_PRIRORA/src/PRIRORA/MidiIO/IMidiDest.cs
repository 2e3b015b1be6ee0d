/*
 * Declares a MIDI destination fed by MIDI sources that also exposes a DetectedMessage event.
 */
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using System;

namespace PRIRORA.MidiIO
	{
	public interface IMidiDest : ITriggerSignalDest<IMidiSource, MidiInputEventArgs>
		{
		event EventHandler<MidiInputEventArgs> DetectedMessage;
		}
	}
