/*
 * Runs a console command that lists assignable controls held by proxy subscribers, one query per
 * subscriber. The constructor fixes the argument set and binds ListControls as the handler. A run
 * either uses the one subscriber given at construction or asks the DialogInfo callback for
 * subscribers, optionally narrowed by the subscriber argument. Each subscriber's query gets the
 * base filters plus the optional "bad" filter, and all queries are run together and then disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.Diagnostics;
using PRIRORA.AssignerNetworked;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace AssignerNetworked
{
    internal sealed class ListProxyControlsCommand : ListControlsCommand
    {
        /// <summary>
        /// Given component types, or null for no restriction, returns the matching subscribers
        /// keyed by component type; a null or empty result makes ListControls print nothing.
        /// </summary>
        public delegate Dictionary<ComponentType, AssignerSubscriberInfo> DialogInfo(ComponentType[] componentType);

        // Arguments
        private static readonly Argument subscriberArgument = new OptionalArgument(SubscriberArgumentName, "Endpoint type of the subscriber (omit to include all subscribers)");
        private static readonly Argument badArgument = new SwitchArgument(
            'b', "bad", "List only controls considered \"bad\" (i.e. NULL/failed TX display data)");

        // Fields
        private readonly DialogInfo getSubscribers;
        private readonly AssignerSubscriberInfo singleSubscriber;
        private const string SubscriberArgumentName = "subscriber";
        private const string BadArgumentName = "bad";

        public ListProxyControlsCommand(string name, string description, DialogInfo getSubscribers = null,
            AssignerSubscriberInfo subscriber = null)
        {
            this.getSubscribers = getSubscribers;
            singleSubscriber = subscriber;
            List<Argument> arguments = new List<Argument>();
            // The subscriber argument is offered only when no fixed subscriber was supplied, since
            // a fixed subscriber makes it meaningless.
            if (singleSubscriber == null)
            {
                arguments.Add(subscriberArgument);
            }
            arguments.AddRange(StandardArguments);
            arguments.Add(badArgument);
            Cmd = new Cmd(name, description, ListControls, arguments.ToArray());
        }

        protected override Query<AssignableControl> AddFiltersToQuery(UserArgumentValues args, 
            Query<AssignableControl> query)
        {
            // Base filters are applied first, so the bad filter only narrows what they leave.
            base.AddFiltersToQuery(args, query);
            if (args.ArgumentIsPresent(BadArgumentName) == true)
            {
                query.AddFilter(FilterBadControls);
            }
            return query;
        }
        private IEnumerable<AssignableControl> FilterBadControls(IEnumerable<AssignableControl> controls)
        {
            // OfType drops every control that is not a ProxyAssignerControl, so with the bad
            // switch only proxy controls can be listed.
            return controls.OfType<ProxyAssignerControl>().Where(IsBadControl);
        }
        private bool IsBadControl(ProxyAssignerControl control)
        {
            return control.IsBad();
        }
        private void ListControls(UserArgumentValues args)
        {
            Dictionary<ComponentType, AssignerSubscriberInfo> subscribers = null;
            if (singleSubscriber != null)
            {
                // The single subscriber is keyed by the endpoint type in its connection data,
                // which must be EndpointConnectionData or the cast throws.
                subscribers = new Dictionary<ComponentType, AssignerSubscriberInfo>
                {
                    {((EndpointConnectionData)singleSubscriber.ServiceSubscriberInfo.ConnectionData).EndpointType, singleSubscriber}
                };
            }
            else
            {
                ComponentType[] componentTypes;
                try
                {
                    ComponentType componentType;
                    // A false return means the argument was omitted, giving null so getSubscribers
                    // applies no type restriction; a value that cannot be parsed throws and is
                    // reported below.
                    componentTypes = !args.GetEnumValueForArgument(subscriberArgument.Name, out componentType) ? null : new[] {componentType};
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Invalid subscriber: {0}", ex.Message);
                    return;
                }
                subscribers = getSubscribers(componentTypes);
                if (subscribers == null || subscribers.Count == 0)
                {
                    return;
                }
            }
            // Each query reads from its own subscriber's UpdateReference.
            var queries = subscribers.Values.Select(subscriber => new Query<AssignableControl>(subscriber.UpdateReference)).ToArray();
            try
            {
                RunQueries(args, queries.Select(query => AddFiltersToQuery(args, query)).ToArray());
            }
            finally
            {
                // Runs even when RunQueries throws, so every query is disposed.
                queries.DisposeAll();
            }
        }
    }
}
