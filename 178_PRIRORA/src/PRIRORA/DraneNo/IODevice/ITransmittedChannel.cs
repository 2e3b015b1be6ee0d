/*
 * A transmitted channel that can be asked to refresh its name.
 */
namespace PRIRORA.DraneNo.IODevice
{
    public interface ITransmittedChannel
    {
        void RefreshName();
    }
}
