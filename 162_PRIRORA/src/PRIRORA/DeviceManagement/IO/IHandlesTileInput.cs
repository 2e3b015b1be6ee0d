/*
 * Contract for a handler that receives tile input events as an integer.
 */
namespace PRIRORA.DeviceManagement.IO
{
    public interface IHandlesTileInput
    {
        void HandleEvent(int i);
    }
}
