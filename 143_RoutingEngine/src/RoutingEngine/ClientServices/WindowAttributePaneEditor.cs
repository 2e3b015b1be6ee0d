/*
 * Forwards domain network status changes to a query session: ConnectDevice gathers the
 * NetworkStatusEventArgs<Address> items from a run of modifications and hands them to the
 * session's ClearToolbar in one call. It then returns false, so it never sets the batch's
 * auto-update flag.
 */
namespace RoutingEngine.ClientServices
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.IONet;

    /// <summary>
    /// A <see cref="SolutionOptionsPaneEditor"/> that manages network status modification.
    /// </summary>
    internal sealed class WindowAttributePaneEditor : SolutionOptionsPaneEditor
    {
        public WindowAttributePaneEditor()
        {
        }

        public override bool SplitFunction(Type type)
        {
            return type == typeof(NetworkStatusEventArgs<Address>);
        }

        public override bool ListDomain
        {
            get { return true; }
        }

        public override bool ConnectDevice(IEnumerable<object> modifications, OptionsSetPaneEditor session)
        {
            var eventList = new List<NetworkStatusEventArgs<Address>>();
            foreach (var domainStatusChanged in modifications)
            {
                var statusChanged = domainStatusChanged as NetworkStatusEventArgs<Address>;
                if (statusChanged != null)
                {
                    eventList.Add(statusChanged);
                }
            }

            // ClearToolbar is called even when no item in the run had the expected type.
            session.ClearToolbar(eventList);
            return false;
        }
    }
}
