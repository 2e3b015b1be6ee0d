/*
 * Exposes two IO objects, First and Second, that belong together as a pair.
 */
namespace PRIRORA.ViewModel.IO.Device
{
    public interface IHasPairedIO
    {
        IIo First { get; }
        IIo Second { get; }
    }
}
