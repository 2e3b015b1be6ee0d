/*
 * Lists assignable controls for one or more subscribers, building one query from each subscriber's
 * exit template. The subscriber is either fixed at construction or picked at run time through the
 * optional subscriber argument and looked up by the supplied provider. The inherited filters and
 * the bad switch are added to every query before all the queries run together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.AssignerLib.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.AssignerNetworked
{
	internal sealed class ListSubscriberControlsCommand : ListControlsCommand
	{
		public delegate Dictionary<ComponentType, AssignerSubscriberInfo> SubscriberProvider (ComponentType[] componentType);
		private const string SubscriberArgName = "subscriber";
		private readonly SubscriberProvider subscriberProvider;
		private readonly AssignerSubscriberInfo subscriber;
		private const string BadArgName = "bad";

		private static readonly Argument subscriberArgument = new OptionalArgument(SubscriberArgName, "Endpoint type of the subscriber (omit to include all subscribers)");
		private static readonly Argument badArgument = new SwitchArgument('b', BadArgName, "List only controls considered \"bad\" (i.e. NULL/failed TX display data)");

		/// <summary>
		/// When a subscriber is fixed, the subscriber argument is left out, so the command takes
		/// only the standard arguments followed by the bad switch.
		/// </summary>
		public ListSubscriberControlsCommand (string name, string description, SubscriberProvider subscriberProvider = null, AssignerSubscriberInfo subscriber = null)
		{
			this.subscriberProvider = subscriberProvider;
			this.subscriber = subscriber;

			var args = new List<Argument>();
			if (this.subscriber == null)
			{
				args.Add(subscriberArgument);
			}
			args.AddRange(StandardArguments);
			args.Add(badArgument);
			Cmd = new Cmd(name, description, Execute, args.ToArray());
		}
		
		protected override Query<AssignableControl> AddFiltersToQuery (UserArgumentValues args, Query<AssignableControl> query)
		{
			// The inherited filters are added to this same query object before the bad filter is
			// added.
			base.AddFiltersToQuery(args, query);

			if (args.ArgumentIsPresent(BadArgName))
			{
				// Keeps only proxy controls whose OrderPath returns true; controls of any other
				// type are dropped.
				query.AddFilter(new Query<AssignableControl>.Filter(controls =>
				{
					return controls.OfType<ProxyAssignerControl>()
						.Where(control => control.OrderPath());
				}));
			}

			return query;
		}

		private void Execute (UserArgumentValues args)
		{
			Dictionary<ComponentType, AssignerSubscriberInfo> subscribers = null;

			if (subscriber != null)
			{
				subscribers = new Dictionary<ComponentType, AssignerSubscriberInfo>
				{
					{ ((EndpointConnectionData) subscriber.ServiceSubscriberInfo.ConnectionData).EndpointType, subscriber }
				};
			}
			else
			{
				ComponentType[] endpointTypes;

				try
				{
					ComponentType endpointType;
					// If the argument is absent, null is handed to the provider unchanged; a parse
					// failure is printed and ends the command.
					endpointTypes = args.GetEnumValueForArgument(subscriberArgument.Name, out endpointType) ? new[] { endpointType } : null;
				}
				catch (Exception e)
				{
					Console.WriteLine("Invalid subscriber: {0}", e.Message);
					return;
				}

				subscribers = subscriberProvider(endpointTypes);

				// A null or empty result ends the command without any output.
				if (subscribers == null || subscribers.Count == 0)
					return;
			}

            AssignerSubscriberInfo[] subscriberInfos = subscribers.Values.ToArray();
			var queries = subscriberInfos.Select(subscriberInfo => new Query<AssignableControl>(subscriberInfo.ExitTemplate)).ToArray();
			try
			{
				RunQueries(args, queries.Select(query =>
				{
					return AddFiltersToQuery(args, query);
				}).ToArray());
			}
			finally
			{
                // The queries are disposed even when running them throws.
                queries.DisposeAll();
            }
		}
	}
}
