/*
 * Forwards domain name changes to a query session: ConnectDevice gathers the
 * NameChangedEventArgs<Address> items from a run of modifications and hands them to the session's
 * ExitAction in one call. It then returns false, so it never sets the batch's auto-update flag.
 */
namespace RoutingEngine.ClientServices
{
    using System;
    using System.Collections.Generic;
    using PRIRORA.IONet;

    /// <summary>
    /// A <see cref="SolutionOptionsPaneEditor"/> that processes domain name changes.
    /// </summary>
    internal sealed class DriveManagerPaneEditor : SolutionOptionsPaneEditor
    {
        public DriveManagerPaneEditor()
        {
        }

        public override bool ListDomain
        {
            get { return true; }
        }

        public override bool SplitFunction(Type type)
        {
            return type == typeof(NameChangedEventArgs<Address>);
        }

        public override bool ConnectDevice(IEnumerable<object> modifications, OptionsSetPaneEditor session)
        {
            var eventList = new List<NameChangedEventArgs<Address>>();
            foreach (var domainNameChanged in modifications)
            {
                var nameChangedArgs = domainNameChanged as NameChangedEventArgs<Address>;
                if (nameChangedArgs != null)
                {
                    eventList.Add(nameChangedArgs);
                }
            }

            // ExitAction is called even when no item in the run had the expected type and the list
            // is empty.
            session.ExitAction(eventList);
            return false;
        }
    }
}
