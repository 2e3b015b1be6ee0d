using PRIRORA.CmdInterp;
using PRIRORA.ConnectivityDiscoveryLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Project.NetworkUtils;
using PRIRORA.UtilsLib;

namespace ConnectivityDiscovery
{
    /// <summary>
    ///     Open, or close, the Auto Accept slot.
    /// </summary>
    internal class AutoAcceptSlotFunction : BoolGenericFunction
    {
        /// <summary>
        ///     Creates the Auto Accept slot function for the given slot.
        /// </summary>
        /// <param name="slot">The client slot.</param>
        public AutoAcceptSlotFunction(int slot)
            : base(DefaultValue, false)
        {
            // The slot number is passed to the assigner, so each instance controls one slot. The 0
            // beside it is passed unchanged to SwitchGenericAssignerFunction.
            SetFunctions(new SwitchGenericAssignerFunction("Auto Accept Slot", AssignerRegularity.Valid, slot, 0,
                    Names, this),
                new ConsoleStorageGenericStorage(this), new NoGenericGrouping(this));
        }

        /// <summary>
        /// Shared by every instance, so each slot starts closed until a stored or assigned value
        /// replaces it.
        /// </summary>
        private static readonly BoolValueEventArgs DefaultValue = new BoolValueEventArgs(false);
        /// <summary>
        /// Both the short and the long name are passed to the assigner, so a command may use either
        /// form.
        /// </summary>
        private static readonly string[] Names = {"ASlt", "Auto Accept Slot"};

        /// <summary>
        ///     There is no hardware to update.
        /// </summary>
        protected override void UpdateHardware()
        {
            // No hardware we care about
        }
    }

    /// <summary>
    ///     Debugging commands for the connectivity UI.
    /// </summary>
    internal class ConnectivityUiDebug
    {
        private readonly ServerToClientConnectivity connectivity;

        /// <summary>
        ///     Registers the debugging commands for the UI.
        /// </summary>
        /// <param name="connectivity">The server to client connectivity.</param>
        public ConnectivityUiDebug(ServerToClientConnectivity connectivity)
        {
            this.connectivity = connectivity;
            // Commands are registered as soon as the object is built, so constructing it twice
            // would register them twice.
            RegisterCommands();
        }

        /// <summary>
        ///     Add the debugging commands.
        /// </summary>
        private void RegisterCommands()
        {
            // All three commands sit under one "Master" level, which is then placed inside the
            // shared "Connectivity" level.
            CmdLevel c =
                new CmdLevel("Master", "Master Connectivity UI debug.");
            c.AddCmd(new Cmd("ShowAllClients", "Show all the authenticating FP clients we know about",
                ShowAllClients));
            c.AddCmd(new Cmd("ShowDisplayClients", "Show all the authenticating FP clients the UI will display",
                ShowDisplayClients));
            c.AddCmd(new Cmd("Slots", "Show current slots",
                ShowSlots));
            // FindOrAddLevel lets other code share the "Connectivity" level without each caller
            // creating its own copy.
            Singleton<Interp>.Instance.FindOrAddLevel("Connectivity", "Connectivity commands.").AddCmd(c);
        }

        /// <summary>
        ///     Show all the known clients.
        /// </summary>
        private void ShowAllClients()
        {
            connectivity.FindAspect();
        }

        /// <summary>
        ///     Show the clients the UI will display.
        /// </summary>
        private void ShowDisplayClients()
        {
            connectivity.ViewMemory();
        }

        /// <summary>
        ///     Show the current slots.
        /// </summary>
        private void ShowSlots()
        {
            // Only the header is written here; the slot lines come from ExitOptions.
            System.Console.WriteLine("Slots:");

            connectivity.ClientSlots.ExitOptions();
        }
    }
}
