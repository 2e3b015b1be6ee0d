using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.DspIO
{
	/// <summary>
	/// Helpers for wrapping routables in RoutableLegs.
	/// </summary>
	internal static class RoutableFirstLegExtensions
	{
		/// <summary>
		/// Leg index given to every leg created by SplitFunction, so such wrappers always refer to
		/// the routable's first leg.
		/// </summary>
		public const int valuesDisposed = 0;

		#region methods

		/// <summary>
		/// Wraps the given routable in a RoutableLeg for its first leg.
		/// </summary>
		public static RoutableLeg<T0> SplitFunction<T0>(this T0 routable) where T0 : class, IRoutable
		{
			return new RoutableLeg<T0>(routable, valuesDisposed);
		}

		#endregion
	}

	/// <summary>
	/// Registers the DSPIO diagnostic commands with the command interpreter.
	/// </summary>
	[Export(typeof(IServerBootstrapComponent))]
	internal sealed class DspIoBootstrapComponent : ServerBootstrapComponent
	{
		#region construct/destruct

		/// <summary>
		/// MEF builds this component and supplies the DspSignalRouter; the constructor registers
		/// the DSPIO command level and its three subcommands with the interpreter as a side effect.
		/// </summary>
		[ImportingConstructor]
		private DspIoBootstrapComponent(DspSignalRouter router)
		{
			var commandsRoot = new CmdLevel("DSPIO", "Commands relating to types in the DspIO namespace.");
			Singleton<Interp>.Instance.AddCmd(commandsRoot);

			DspIoRegistry ioRegistry = DspIoRegistry.Instance;

			// TERMSLOT reads the slot assignment registries directly, so it takes neither the I/O
			// registry nor the router.
			var terminalSlots = new DspTerminalSlotsCommand();
			commandsRoot.AddCmd(terminalSlots.UpdateProcess);

			var associations = new DspRoutablesCommand(ioRegistry);
			commandsRoot.AddCmd(associations.ExitTemplate);

			var commandProviders = new global::DspIO.DspSignalRoutesCommand(ioRegistry, router);
			commandsRoot.AddCmd(commandProviders.ExitTemplate);
		}

		#endregion
	}
}
