/*
 * Reads the last received state as T, requests new state with time-check and push-out flags,
 * judges received state, and exposes nullable thread ids.
 */
namespace PRIRORA.DraneNo.IODevice
{
    public interface IConMonValueManager
    {
        int? LastRequestThreadId { get; }
        int? ReceivedStateDependencyThreadId { get; }
        bool GetLastReceivedState<T>(out T result);
        bool RequestSetState(object state, bool checkLastStateTime, bool pushOutState);
        bool ShouldApplyReceivedState(object state);
    }
}
