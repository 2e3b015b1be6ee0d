/*
 * Reports whether DSP connection is permitted and raises an event when that changes.
 */
using System;

namespace PRIRORA.AudioEngineLib
{
	public interface IGrantsDspConnectionPermission
	{
		bool DspConnectionPermitted { get; }

		event Action DspConnectionPermittedChanged;
	}
} // namespace
