/*
 * A macro parameter that, when fired, requests Mine for each registered ownership context in the
 * Error state. It also requests Mine for a context in the NotOwned state when the host is an
 * offline DanteDeviceDriver. The choice of contexts, the locking and the read-only state come from
 * OwnershipMacroDeviceParameter.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.DraneNo.IODevice.Ownership.Control
{
    /// <summary>
    /// Device parameter that manages multiple <see cref="LocalOwnershipStateDeviceParameter" /> instances via their own components.
    /// </summary>
    public sealed class OwnAllUnownedDomainsDeviceParameter : OwnershipMacroDeviceParameter
    {
        public OwnAllUnownedDomainsDeviceParameter(ParameterContext context) : base(context)
        {
            Name = context.Name;
        }

        protected override bool ShouldConsider(IOwnershipContext ownershipContext)
        {
            // Example: an online host in state NotOwned falls through to the next line and is
            // skipped. An offline DanteDeviceDriver in state NotOwned is selected.
            if (Host is DanteDeviceDriver && (!(Host as DanteDeviceDriver).IsOnline) && ownershipContext.LocalOwnershipStateParameter.FormattedValue == OwnershipState.NotOwned)
            {
                return true;
            }
            // The Error state is selected whatever the host is. When no context is selected, the
            // base class marks the macro read-only.
            return ownershipContext.LocalOwnershipStateParameter.FormattedValue == OwnershipState.Error;
        }

        protected override void ModifyOwnership(IOwnershipContext ownershipContext)
        {
            ownershipContext.LocalOwnershipStateParameter.RequestSet(OwnershipState.Mine);
        }

        public sealed class Factory : ParameterFactory
        {
            protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
            {
                return new OwnAllUnownedDomainsDeviceParameter(context);
            }
        }
    }
}
