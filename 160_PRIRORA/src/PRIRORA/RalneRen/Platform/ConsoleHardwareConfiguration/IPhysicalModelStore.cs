/*
 * Exposes one read-write property holding the current physical model.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration
{
	public interface IPhysicalModelStore
	{
		PhysicalModel CurPhysicalModel { get; set; }
	}
}
