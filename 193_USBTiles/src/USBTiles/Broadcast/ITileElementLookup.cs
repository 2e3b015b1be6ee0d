/*
 * Looks up a tile's elements by instance number. Five methods return tile inputs, one returns an
 * RGB LED and one returns a progress tile display.
 */
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;

namespace USBTiles.Broadcast
{
    internal interface ITileElementLookup
    {
        TileInput CloseImage(int instance);
        TileInput RemoveProcess(int instance);
        TileInput DisconnectFunction(int instance);
        TileInput SelectPlugin(int instance);
        TileInput ChangeAddin(int instance);
        RgbLed DisposeWindow(int instance);
        ProgressTileDisplay EditActivity(int instance);
    }
}
