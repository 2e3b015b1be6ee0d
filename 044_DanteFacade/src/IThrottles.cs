/*
 * Abstract contract: decide whether to throttle now, and clear accumulated state.
 */
namespace DanteFacade
{
    abstract class IThrottles
    {
        public abstract bool ShouldThrottle();
        public abstract void ResetState();
    }
}
