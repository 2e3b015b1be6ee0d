/*
 * Exposes the current system sample rate and an event for when it changes.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioEngineLib.Misc
{
	public interface ISystemSampleRateProvider
	{
		SampleRate CurrentSampleRate { get; }
        event EventHandler CurrentSampleRateChanged;
	}
}
