/*
 * Exposes a read-only text label for the implementing view model.
 */
namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    public interface IHasLabel
    {
        string Label { get; }
    }
}
