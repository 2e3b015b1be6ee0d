/*
 * Fixes SourceSummer to GPI sources and GpiInputEventArgs, adding no members of its own.
 */
using PRIRORA.RoutingEngine.IO;

namespace PRIRORA.GpiIO
{
    public sealed class GpiSourceSummer : SourceSummer<IGpiSource, GpiInputEventArgs>
	{ }
}
