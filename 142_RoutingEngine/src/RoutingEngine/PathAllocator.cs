/*
 * Base for allocators that work on one routing path; the path is asserted non-null, set once and
 * readable only by subclasses.
 */
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    abstract class PathAllocator
    {
        readonly PRIRORA.RoutingEngine.Path path;

        protected PathAllocator(PRIRORA.RoutingEngine.Path value)
        {
            PriroraAssert.Assert(value != null, "path is null");
            path = value;
        }

        protected PRIRORA.RoutingEngine.Path Path { get { return path; } }
    }
}
