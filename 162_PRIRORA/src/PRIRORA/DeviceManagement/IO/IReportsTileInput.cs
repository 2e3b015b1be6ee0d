/*
 * Contract for a tile input source that is given an IHandlesTileInput handler.
 */
namespace PRIRORA.DeviceManagement.IO
{
    public interface IReportsTileInput
    {
        void SetTileInputHandler(IHandlesTileInput handler);
    }
}
