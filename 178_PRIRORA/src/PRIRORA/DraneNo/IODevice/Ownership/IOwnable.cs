/*
 * Exposes the ownership context that governs the implementing object.
 */
namespace PRIRORA.DraneNo.IODevice.Ownership
{
    public interface IOwnable
    {
        IOwnershipContext OwnershipContext { get; }
    }
}
