/*
 * Enumerates sound card hardware variants; each except NotPresent carries a Description attribute
 * string beside its name.
 */
using System.ComponentModel;

namespace PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration
{
	public enum DspSoundCardHardwareVariant
	{
		[Description("020")] Mezz020,
		[Description("D020X1")] D020X1,
		[Description("D120")] D120,
		[Description("D020X3")] D020X3,
		/// <summary>No sound card reported (yet).</summary>
		NotPresent
	}

}
