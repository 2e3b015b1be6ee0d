/*
 * Provides the MAKE console command. It turns a source and destination, given either as addresses
 * or as domain names, into an addressed route request and passes it to the router's routing
 * server. Parsing and name resolution run on the calling thread. The routing call runs on a
 * background task and reports its results to the console when it finishes.
 */
using System;
using System.Threading.Tasks;
using PRIRORA.CmdInterp;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
	/// <summary>
	/// Contains the make route command of the router.
	/// </summary>
	internal sealed class MakeRouteCommands
	{
		private const string SourceArgument = "source";
		private const string DestinationArgument = "destination";
		private const string ClientArgument = "client";
		private const string ReplaceArgument = "replace";

		private readonly Router router;

		public MakeRouteCommands(Router router)
		{
			this.router = router;
		}

		public Cmd MakeCmd
		{
			get
			{
				return new("MAKE", "Make a route between a source and destination.", OnMake, new MandatoryArgument(SourceArgument, "Domain name or address of the source ('host.subhost.slot.name[.component]')"), new MandatoryArgument(DestinationArgument, "Domain name or address of the destination ('host.subhost.slot.name[.component]')"), new SwitchValueArgument('c', ClientArgument, "Domain name or host ID of the client of the route (local host if not specified)"), new SwitchArgument('r', ReplaceArgument, "Whether to replace existing routes automatically if necessary."));
			}
		}

		private void OnMake(UserArgumentValues arguments)
		{
			string sourceName;
			string destinationName;
			AddressedRoutesSpecifier routes;

			try
			{
				arguments.GetValueForArgument(SourceArgument, out sourceName);
				arguments.GetValueForArgument(DestinationArgument, out destinationName);
				// If the client switch is absent, the client defaults to the local host name. The
				// client is only used for named resolution and in the messages.
				if (!arguments.GetValueForArgument(ClientArgument, out string? clientName))
					clientName = NetManager.Instance.LocalName;

				bool replace = arguments.ArgumentIsPresent(ReplaceArgument);

				// The path is chosen only by whether the source parses as an address. In that case
				// the destination must parse too, and the client and replace switches have no
				// effect.
				if (Address.TryParse(sourceName, out Address source))
				{
					if (!Address.TryParse(destinationName, out Address destination))
					{
						Console.WriteLine(@" Failed to resolve {0} and {1} for {2}.", sourceName, destinationName, clientName);
						return;
					}

					routes = new AddressedRoutesSpecifier(source, destination);
				}
				else
				{
					// Named routes are resolved on the signal layer. The -r switch maps to
					// ReplaceMode.All and its absence maps to ReplaceMode.None.
					var namedRoutes = new NamedRoutesSpecifier(new DomainName(sourceName), new DomainName(destinationName))
					{
						ClientName = new DomainName(clientName), Layer = Layers.Signal, ReplaceMode = replace ? ReplaceMode.All : ReplaceMode.None,
					};
					var result = RouterExtensions.ResolveToAddressedRoutesSpecifier(router, namedRoutes, out routes);
					if (result != Result.Ok)
					{
						Console.WriteLine(@" Failed to resolve {0} and {1} for {2}; returned: {3}", sourceName, destinationName, clientName, result);
						return;
					}
				}

				// This is fire-and-forget, so OnMake returns before any routes are made.
				// Exceptions thrown by MakeRoutes never reach the outer catch and are reported by
				// the inner one instead.
				Task.Run(() =>
				{
					try
					{
						ThreadManager.AddAndSetDebugName("Make Routes from Terminal");
						var results = router.RoutingServer.MakeRoutes(routes);
						var resultsString = new System.Text.StringBuilder();
						foreach (var result in results)
						{
							// Each result is appended in its string form directly after the
							// previous one.
							resultsString.Append(result);
						}

						Console.WriteLine(@" Make route between {0} and {1}; returned: {2}", sourceName, destinationName, resultsString);
					}
					catch (Exception ex)
					{
						Console.WriteLine(@" Make Routes from Terminal: {0}", ex);
					}
					finally
					{
						// Clearing the name in finally runs on both success and failure, so the
						// pooled thread does not keep the debug name.
						ThreadManager.ClearDebugName();
					}
				});
			}
			catch (Exception ex)
			{
				Console.WriteLine(@" Encountered an error making route: {0}", ex.Message);
			}
		}
	}
}
