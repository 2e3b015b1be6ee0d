/*
 * Contract for a handler that is told its tile has disconnected.
 */
namespace PRIRORA.DeviceManagement.IO
{
    public interface IHandlesTileDisconnect
    {
        void HandleTileDisconnect();
    }
}
