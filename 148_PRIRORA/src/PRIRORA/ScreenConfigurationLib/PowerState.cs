/*
 * Lists the power states a screen can report or be set to.
 */
namespace PRIRORA.ScreenConfigurationLib
{
    public enum PowerState
    {
        NotDefined = 0,
        On = 1,
        Standby = 2,
        Suspend = 3,
        ReducedPowerOff = 4,
        Off  = 5
    }
}
