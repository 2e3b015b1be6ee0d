/*
 * Reports whether the store/recall filter or the fade timers filter is selected.
 */
namespace PRIRORA.ViewModel.CueAutomation
{
    public interface IReportsAutomationFilters
    {
        bool StoreRecallFilterSelected { get; }
        bool FadeTimersFilterSelected { get; }
    }
}
