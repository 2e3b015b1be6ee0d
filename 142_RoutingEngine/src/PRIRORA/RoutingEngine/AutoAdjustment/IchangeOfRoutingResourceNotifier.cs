/*
 * Declares an event carrying address registration arguments, plus a method taking that same
 * argument type.
 */
using System;
using PRIRORA.IONet;

namespace PRIRORA.RoutingEngine.AutoAdjustment
{
    public interface IChangeOfRoutingResourceNotifier
    {
        event EventHandler<RegistrationEventArgs<Address>> RoutingResourceChanged;

        void OnRoutingResourceChanged(RegistrationEventArgs<Address> eventArgs);
    }
}
