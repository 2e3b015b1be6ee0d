/*
 * Numeric ids for tile output elements. The SingleFpga members reuse the values 0 to 2, so they
 * alias Switch, Flag and LightBarMain.
 */
using PRIRORA.DeviceManagement;

namespace PRIRORA.USBTiles.Broadcast
{
    public enum TileOenId : ushort
    {
        Switch          =  0,
        Flag            =  1,
        LightBarMain    =  2,

        Pfl1To8         =  9,
        Bargraph1To8    = 10,
        LightBar1To8    = 11,

        Pfl9To16        = 18,
        Bargraph9To16   = 19,
        LightBar9To16   = 20,


        SingleFpgaSwitch      =  0,

        SingleFpgaPfl1To16    =  1,

        SingleFpgaLightBarMain=  2,
    }
}
