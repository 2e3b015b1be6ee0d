/*
 * Describes an expansion panel by its switch, LED, encoder and OLED offsets, plus config and
 * deployment calls.
 */
namespace USBTiles.Broadcast
{
    internal interface IExpansionPanel
    {
        int SwitchOffset{get;}
        int LedOffset{get;}
        int EncoderOffset{get;}
        int OledOffset{get;}

        void SaveConfig(BroadcastTile instance);
        void DeployFunction();
        bool ListDeployment(int instance);
    }
}
