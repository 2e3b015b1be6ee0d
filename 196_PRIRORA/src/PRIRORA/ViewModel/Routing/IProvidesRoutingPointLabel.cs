/*
 * A single method that turns a RoutingPoint into the String used as its label.
 */
using System;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.ViewModel.Routing
{
    public interface IProvidesRoutingPointLabel
    {
        String CreateLabel(RoutingPoint routingPoint);
    }
}
