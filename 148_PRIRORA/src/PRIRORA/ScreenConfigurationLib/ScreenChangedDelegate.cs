/*
 * Callback type and operation kinds for reporting an added, removed or changed screen.
 */
namespace PRIRORA.ScreenConfigurationLib
{
    public delegate void ScreenChangedDelegate(ScreenSettings screen, ScreenOperation operation);

    public enum ScreenOperation
    {
        Add,
        Remove,
        Change,
    }
}
