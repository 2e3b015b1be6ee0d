/*
 * Answers whether automatic ownership should be held back for an address moving to a desired
 * OwnershipState.
 */
using PRIRORA.IONet;
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.DraneNo.IODevice.Ownership
{
    public interface IInhibitsAutomaticLocalOwnership
    {
        bool InhibitsAutomaticOwnership(Address addressSubjectToOwnership, OwnershipState desiredState);
    }
}
