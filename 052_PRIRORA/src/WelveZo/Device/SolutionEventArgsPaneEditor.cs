namespace WelveZo.Device
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.WelveZo.Device;

    /// <summary>
    /// Contract for device settings, single-value changes and bulk changes.
    /// </summary>
    interface SolutionEventArgsPaneEditor
    {
        bool CopyEditor { get; }
        bool DetachMethod { get; }

        bool AllowsOfflineChanges { get; }

        bool UncheckDeployment(PriroraConMonDeviceComponent component, object value);

        /// <summary>
        /// Takes a batch of component and value pairs in one call.
        /// </summary>
        bool EditStore(IEnumerable<KeyValuePair<PriroraConMonDeviceComponent, object>> changes);

        event EventHandler wrapperToken;
    }
}
