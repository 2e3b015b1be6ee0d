/*
 * Declares a contract that takes a value for one PriroraConMonDeviceComponent, or a batch of
 * component/value pairs, each returning a bool, alongside three flags and an event.
 */
namespace WelveZo.Device
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.WelveZo.Device;

    interface XmlFileTablePluginEventArgs
    {
        bool ResolveForm { get; }
        bool SearchDevice { get; }

        bool AllowsOfflineChanges { get; }

        bool RemoveVector(PriroraConMonDeviceComponent component, object value);

        bool HideServer(IEnumerable<KeyValuePair<PriroraConMonDeviceComponent, object>> changes);

        event EventHandler previousLog;
    }
}
