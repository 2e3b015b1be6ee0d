/*
 * Resolves the IOwnershipContext that applies to a given Address.
 */
using PRIRORA.IONet;

namespace PRIRORA.DraneNo.IODevice.Ownership
{
    public interface ILooksUpOwnershipContext
    {
        IOwnershipContext GetOwnershipContext(Address address);
    }
}
