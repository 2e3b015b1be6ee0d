/*
 * A macro parameter that, when fired, requests NotOwned for every registered ownership context
 * whose local state is Mine. Its conditions are met, and it becomes read-only, when at least one
 * context is registered and none is in Mine. Locking and selection come from
 * OwnershipMacroDeviceParameter.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.DraneNo.IODevice.Ownership.Control
{
    /// <summary>
    /// Device parameter that manages multiple <see cref="LocalOwnershipStateDeviceParameter" /> instances via their own components.
    /// </summary>
    public sealed class ReleaseAllOwnedDomainsDeviceParameter : OwnershipMacroDeviceParameter
    {
        public ReleaseAllOwnedDomainsDeviceParameter(ParameterContext context) : base(context)
        {
            Name = context.Name;
        }

        protected override bool ShouldConsider(IOwnershipContext ownershipContext)
        {
            // OwnedByOther, Error and NotOwned contexts are left unchanged.
            return ownershipContext.LocalOwnershipStateParameter.FormattedValue == OwnershipState.Mine;
        }

        protected override void ModifyOwnership(IOwnershipContext ownershipContext)
        {
            // LocalOwnershipStateDeviceParameter sends a NotOwned request to the device as
            // Owner.None.
            ownershipContext.LocalOwnershipStateParameter.RequestSet(OwnershipState.NotOwned);
        }

        public sealed class Factory : ParameterFactory
        {
            protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
            {
                return new ReleaseAllOwnedDomainsDeviceParameter(context);
            }
        }
    }
}
