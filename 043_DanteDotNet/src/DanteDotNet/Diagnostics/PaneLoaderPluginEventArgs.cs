/*
 * Wires Dante diagnostic commands into the command interpreter and defines several of them.
 * DiagnosticsBootstrapper adds a DANTE level to the interpreter singleton when it is built, then
 * asks each imported component to attach itself to that level once imports are satisfied.
 * RuntimeCommands is one such export and nests a Runtime level holding PROFile. AES67Subscribe
 * looks up an SDP by session name and requests a slot subscription for an RX channel; CLOSE
 * disposes an open device connection found by name. ProfileRecordTable renders timed work records
 * as a table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.DanteAPI;
using PRIRORA.DanteDotNet.Profiling;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib.Platform.Composition;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Exported as a bootstrap component so that composition can find and construct it.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class DiagnosticsBootstrapper : InitComponentImporter<ICommand>, IServerBootstrapComponent
    {
        private readonly CmdLevel danteLevel = new CmdLevel("DANTE", "Dante diagnostics.");

        [ImportingConstructor]
        public DiagnosticsBootstrapper()
        {
            TraceConstruction();
            // The level goes into the interpreter here, before any commands exist; they are added
            // to this same level later, in HandleImportsSatisfied.
            PRIRORA.UtilsLib.Singleton<Interp>.Instance.AddCmd(danteLevel);
        }

        protected override void HandleImportsSatisfied()
        {
            base.HandleImportsSatisfied();

            // Each imported component adds its own commands or sub-levels to the DANTE level, so
            // they reach the interpreter through the level already registered.
            foreach (var reader in Components)
            {
                reader.AddToLevel(danteLevel);
            }
        }

        public void TraceConstruction()
        {
            ServerBootstrapComponentExtensions.TraceConstructionExtension(this);
        }
    }

    internal sealed class ProfileRecordTable
    {
        private static readonly Tabulator<TimedWorkRecord> tabulator = new Tabulator<TimedWorkRecord>(
                                                                     new ColumnDefinition<TimedWorkRecord>("start", x => x.StartTimeTicks),
                                                                     new ColumnDefinition<TimedWorkRecord>("duration ms", x => x.DurationTicks),
                                                                     new ColumnDefinition<TimedWorkRecord>("context", x => x.CallingContext));

        public static void Print(IEnumerable<TimedWorkRecord> records)
        {
            Console.WriteLine(tabulator.Tabulate(records));
        }

        /// <summary>
        /// Builds the same table that Print writes, but returns it as a string.
        /// </summary>
        public static string Format(IEnumerable<TimedWorkRecord> records)
        {
            return tabulator.Tabulate(records);
        }
    }

    /// <summary>
    /// Exported as an ICommand, which the bootstrapper's imports collect and attach under the DANTE
    /// level.
    /// </summary>
    [Export(typeof(ICommand))]
    internal sealed class RuntimeCommands : ICommand
    {
        private readonly CmdLevel runtimeLevel;

        public RuntimeCommands()
        {
            runtimeLevel = new CmdLevel("Runtime", "Runtime commands");
            // The Runtime level is built once for each instance and holds only the PROFile
            // command.
            runtimeLevel.AddCmd(new ProfileCommand().ProfileCmd);
        }

        public void AddToLevel(CmdLevel level)
        {
            level.AddCmd(runtimeLevel);
        }
    }

    internal class ProfileCommand
    {
        public CmdBase ProfileCmd
        {
            get {
                // A new Cmd is built on every read of this property.
                return new Cmd("PROFile", "Prints Dante runtime profile statistics.", PrintProfile);
            }
        }

        private void PrintProfile()
        {
            DanteRuntime.PrintProfileData();
        }
    }

    internal class Aes67SubscribeCommand : DeviceScopePluginEventArgs
    {
        private static readonly Argument SessionNameArg = new MandatoryArgument("name", "Session name of the SDP describing the AES67 flow.");
        private static readonly Argument SlotArg = new MandatoryArgument("slot", "Slot in the AES67 flow to subscribe to.");

        public override Cmd Cmd
        {
            get {
                return new Cmd("AES67Subscribe", "Subscribes an RX channel to an AES67 flow; use SUBscribe command to clear RX channel's subscription.", Execute, new[] {
                                                                                                                                                                          dataMap, 
                                                                                                                                                                          childId, 
                                                                                                                                                                          SessionNameArg, 
                                                                                                                                                                          SlotArg
                                                                                                                                                                      });
            }
        }

        private void Execute(UserArgumentValues args)
        {
            RoutingDevice deviceInScoup;
            RxChannel rxChannel;
            if (!CheckTemplate(args, out deviceInScoup, out rxChannel))
            {
                return;
            }

            string sdpSessionName;
            if (!args.GetValueForArgument(SessionNameArg.Name, out sdpSessionName))
            {
                return;
            }

            string slotInput;
            int slot;
            // A missing slot argument or one that does not parse as an int ends the command
            // silently. The ushort cast below keeps only the low 16 bits in an unchecked context,
            // so 65537 becomes 1.
            if (!args.GetValueForArgument(SlotArg.Name, out slotInput) || !int.TryParse(slotInput, out slot))
            {
                return;
            }

            DanteFacade.Browsing.Sdp sdpDescriptor = null;

            // Matching is ordinal and case-sensitive, and the loop does not stop at the first hit,
            // so if several SDPs share the name, the last one found wins.
            foreach (var sdp in DanteFacade.Browsing.Sdp.GetAllValidSdpDescriptors())
            {
                if (sdp.Session.Name.Equals(sdpSessionName, StringComparison.Ordinal))
                {
                    sdpDescriptor = sdp;
                }
            }

            if (sdpDescriptor == null)
            {
                Console.WriteLine("Could not find an SDP with that session name.");
                return;
            }

            // Reads as "channel@device <- slot@session", for example a slot 3 request on session
            // "S" gives "...<- 3@S".
            var operationDescription = $"{rxChannel}@{deviceInScoup}" + " <- " + $"{slot}@{sdpSessionName}";

            deviceInScoup.SetSubscription(rxChannel, new DanteFacade.Routing.Aes67Subscription(sdpDescriptor.Guid, (ushort) slot));

            // Reports only that the subscription was requested; no result from SetSubscription is
            // checked here.
            Console.WriteLine("Requested " + operationDescription);
        }
    }

    internal sealed class CloseCommand : PRIRORA.DanteDotNet.Diagnostics.Routing.Command
    {
        public override Cmd Cmd
        {
            get {
                return new Cmd("CLOSE", "Close an open connection to a device", Execute, new[] {
                                                                                                       CommonDiagnostics.MandatoryDeviceNameArg
                                                                                                   });
            }
        }

        private void Execute(UserArgumentValues args)
        {
            // Null means the name was empty or no open device matched; in the no-match case a
            // message has already been printed.
            RoutingDevice deviceToClose = GetExistingDeviceFromArg(args);
            if (deviceToClose == null)
            {
                return;
            }

            // The name is read before Dispose so the confirmation message can still use it
            // afterwards.
            string name = deviceToClose.Names.Name;
            deviceToClose.Dispose();

            Console.WriteLine("Successfully closed connection to \"{0}\".", name);
        }
    }
}
