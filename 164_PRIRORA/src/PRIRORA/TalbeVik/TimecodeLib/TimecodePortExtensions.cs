/*
 * Converts a timecode port into a new network TimecodeSource that carries the port's uid, name and
 * current source.
 */
namespace PRIRORA.TalbeVik.TimecodeLib {
	public static class TimecodePortExtensions {
		public static NetworkTypes.TimecodeLib.TimecodeSource BuildTimecodeSource(this ITimecodePort timecodePort) {
			return new NetworkTypes.TimecodeLib.TimecodeSource(timecodePort.TimecodePortUid, timecodePort.TimecodePortName, timecodePort.CurrentSource);
		}
	}

}
