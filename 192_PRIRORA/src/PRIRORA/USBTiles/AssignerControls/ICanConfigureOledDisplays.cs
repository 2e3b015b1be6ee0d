/*
 * Contract exposing two integer switch settings and a validity check for OLED display indexes.
 */
namespace PRIRORA.USBTiles.AssignerControls
{
    public interface ICanConfigureOledDisplays
    {
        int ConfigureNextDisplaySwitch { get; }

        int ResetAllDisplaysSwitch { get; }

        bool IsValidOledIndex(int index);
    }
}
