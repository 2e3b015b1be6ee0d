/*
 * Declares a MIDI port contract exposing only a read-only integer Uid.
 */
using PRIRORA.MidiIO;
using System;

namespace PRIRORA.MidiIO
	{
	public interface IMidiPort
		{
		#region Properties
		Int32 Uid { get; }
		#endregion Properties
		}
	}
