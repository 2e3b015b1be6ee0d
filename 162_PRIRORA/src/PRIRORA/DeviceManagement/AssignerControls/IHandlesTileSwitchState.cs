/*
 * Contract for a control that is handed a tile switch state as an integer.
 */
namespace PRIRORA.DeviceManagement.AssignerControls
{
    public interface IHandlesTileSwitchState
    {
        void HandleSwitchState(int state);
    }
}
