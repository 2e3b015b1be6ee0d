/*
 * Enables an input or output action and sets its one-shot mode, choosing the action by its integer
 * ID.
 */
namespace PRIRORA.ViewModel.CueAutomation
{
    public interface IUpdatesCueInputOutputAction
    {
        void SetInputActionEnable(bool enableAction, int idOfAction);
        void SetInputActionOneShot(bool oneShot, int idOfAction);
        void SetOutputActionEnable(bool enableAction, int idOfAction);
        void SetOutputActionOneShot(bool oneShot, int idOfAction);
    }
}
