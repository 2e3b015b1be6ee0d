/*
 * Callback signature for screen Add, Change and Remove notifications.
 */
namespace PRIRORA.ScreenConfigurationLib
{
    public delegate void ScreenChangedDelegate(ScreenSettings screen, ScreenOperation op);
}
