/*
 * Exposes the audio engine's MIDI controllers through IHasMidiControllers by forwarding each
 * lookup to the shared AudioEngine instance.
 */
#region Using Directives


using Assigner;

using PRIRORA.AudioEngineLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TalbeVik.IO;

using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;

using Utils;

#endregion

namespace ConsoleIO
	{
	internal sealed class AudioEngineMidiControllers : IHasMidiControllers
		{
		#region IHasMidiControllers Members

		MidiController IHasMidiControllers.GetMidiController(int num)
			{
			// The number is passed through unchanged, so AudioEngine decides what an out-of-range
			// number returns.
			return PRIRORA.AudioEngineLib.AudioEngine.Instance.GetMidiController(num);
			}

		#endregion
		}
	}
