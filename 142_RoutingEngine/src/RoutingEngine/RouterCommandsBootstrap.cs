/*
 * Exported to MEF as a shared server bootstrap component. Its constructor registers a ROUTER
 * command level with the singleton interpreter and attaches a route branch and a streaming branch
 * of commands under it. Constructing the component is all the registration needs, since the class
 * has no other members.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace RoutingEngine
{
	/// <summary>
	/// Registers the router commands with the command interpreter.
	/// </summary>
	[Export(typeof(IServerBootstrapComponent)), PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class RouterCommandsBootstrap : ServerBootstrapComponent
	{
		/// <summary>
		/// MEF calls this constructor and supplies the router and the signal type streamer registry
		/// from the container.
		/// </summary>
		[ImportingConstructor]
		private RouterCommandsBootstrap(Router router, SignalTypeStreamerRegistry streamerRegistry)
		{
			// Command set for router service commands.
			var routerLevel = new CmdLevel("ROUTER", "Routing engine commands");
			Singleton<Interp>.Instance.AddCmd(routerLevel);

			// Routing branch.
			var routeLevel = routerLevel.FindOrAddLevel("Route", "Make, unmake and interrogate routes");
			// The AddCmd calls are chained, and every command object shares the same router or its
			// routing server.
			routeLevel.AddCmd(new MakeRouteCommands(router).MakeCmd).AddCmd(new MakeRangeCommand(router).ResolveDevice).AddCmd(new UnmakeCommand(router.RoutingServer).SplitFunction).AddCmd(new ListCommand(router).TestNode).AddCmd(new RouteFileCommands(router).FileCmd);

			// Streaming branch.
			var streamingLevel = routerLevel.FindOrAddLevel("Streaming", "Interrogate streaming components");
			// The streamer registry is used only by the signal type streamers command.
			streamingLevel.AddCmd(new StreamsCommand(router).CopyOptions).AddCmd(new SignalTypeStreamersCommand(router, streamerRegistry).Command);
		}
	}
}
