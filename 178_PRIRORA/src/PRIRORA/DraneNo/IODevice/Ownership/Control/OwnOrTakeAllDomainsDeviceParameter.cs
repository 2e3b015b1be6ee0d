/*
 * A macro parameter that, when fired, requests Mine for every registered ownership context owned
 * by another host or in Error. It requests Mine for NotOwned contexts only when the host is an
 * offline DanteDeviceDriver. Contexts already in Mine are left alone. The base class runs the
 * selection under its lock and makes the macro read-only when nothing would be selected.
 */
using System;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Ownership.Control
{
    /// <summary>
    /// Device parameter that manages multiple <see cref="LocalOwnershipStateDeviceParameter" /> instances via their own components.
    /// </summary>
    public sealed class OwnOrTakeAllDomainsDeviceParameter : OwnershipMacroDeviceParameter
    {
        public OwnOrTakeAllDomainsDeviceParameter(ParameterContext context) : base(context)
        {
            PriroraAssert.Assert(context != null);

            Name = context.Name;
        }

        protected override bool ShouldConsider(IOwnershipContext ownershipContext)
        {
            // This check runs first, so NotOwned is selected only for an offline
            // DanteDeviceDriver. For any other host, the switch below returns false for NotOwned.
            if (Host is DanteDeviceDriver && (!(Host as DanteDeviceDriver).IsOnline) && ownershipContext.LocalOwnershipStateParameter.FormattedValue == OwnershipState.NotOwned)
            {
                return true;
            }
            // Example: an online host in OwnedByOther gives true and is taken, while Mine gives
            // false.
            switch (ownershipContext.LocalOwnershipStateParameter.FormattedValue)
            {
                case OwnershipState.NotOwned:
                    return false;
                case OwnershipState.OwnedByOther:
                case OwnershipState.Error:
                    return true;
                case OwnershipState.Mine:
                    return false;
                default:
                    // A value outside the four named states throws here. The exception leaves Fire
                    // or the condition check in the base class, because both call this method.
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void ModifyOwnership(IOwnershipContext ownershipContext)
        {
            ownershipContext.LocalOwnershipStateParameter.RequestSet(OwnershipState.Mine);
        }

        public sealed class Factory : ParameterFactory
        {
            protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
            {
                return new OwnOrTakeAllDomainsDeviceParameter(context);
            }
        }
    }
}
