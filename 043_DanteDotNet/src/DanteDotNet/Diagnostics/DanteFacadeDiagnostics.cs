using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using DanteFacade;
using DanteFacade.ConMon;
using DanteFacade.Domains;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;
using PRIRORA.DanteDotNet.Diagnostics.Domains;
using PRIRORA.DanteDotNet.Domains;
using PRIRORA.UtilsLib;
using DomainManagerCommand = PRIRORA.DanteDotNet.Diagnostics.Domains.Command;
using ConMonCommand = PRIRORA.DanteDotNet.Diagnostics.ConMon.Command;
using Client = PRIRORA.DanteDotNet.ConMon.Client;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// A <see cref="DomainManagerCommand"/> that may be added to a <see cref="Domains.DomainHandler"/> <see cref="CommandInterpreter"/>.
    /// <para/>Disconnects from the Domain Manager.  Invokes <see cref="Domains.DomainHandler.RequestDisconnect(DomainHandlerRequest)"/>.
    /// </summary>
    internal sealed class DisconnectCommand : DomainManagerCommand
    {
        /// <summary>
        /// <see cref="Command.Cmd"/>
        /// </summary>
        public override Cmd Cmd => new Cmd(
            name: "Disconnect",
            desc: "Terminate a connection to the domain manager",
            cmdDelegate: Execute);

        private void Execute()
        {
            DanteAPI.DomainHandler.RequestDisconnect(
                new DomainHandlerRequest { Callback = r => Console.WriteLine($"Request ({r}) {(r.WasSuccessful ? "succeeded" : "failed")}") });
        }
    }

    /// <summary>
    /// A <see cref="DomainManagerCommand"/> that may be added to a <see cref="Domains.DomainHandler"/> <see cref="CommandInterpreter"/>.
    /// <para/>Gets domain data from the Domain Handler, outputting results to the Console.  Invokes <see cref="Domains.DomainHandler.RequestGetDomainData(GetDomainDataRequest)"/>.
    /// </summary>
    /// <seealso cref="DanteDomainInfo"/>
    internal sealed class DomainDataCommand : DomainManagerCommand
    {
        /// <summary>
        /// <see cref="Command.Cmd"/>
        /// </summary>
        public override Cmd Cmd => new Cmd(
            name: "DomainData",
            desc: "Show domain data in domain handler",
            cmdDelegate: Execute);

        /// <summary>
        /// Fire-and-forget: output happens in OnGetDomainDataCompleted once the handler calls back.
        /// </summary>
        private void Execute()
        {
            DomainHandler domainHandler = DanteAPI.DomainHandler;
            GetDomainDataRequest r = new GetDomainDataRequest { Callback = OnGetDomainDataCompleted };
            domainHandler.RequestGetDomainData(r);
        }

        /// <summary>
        /// Runs when the handler completes the request. A null DomainData is treated as "nothing
        /// returned" and prints the handler state to help explain why. An empty list still prints a
        /// count of 0.
        /// </summary>
        private void OnGetDomainDataCompleted(GetDomainDataRequest r)
        {
            if (r.DomainData != null)
            {
                Console.WriteLine("Domains: {0}", r.DomainData.Count);
                foreach (DanteDomainInfo ddi in r.DomainData)
                {
                    Console.WriteLine();
                    OutputDanteDomainInfoToConsole(domainInfo: ddi);
                }
            }
            else
            {
                Console.WriteLine("No domain data returned");
                // The state is read again at print time, so it may differ from the state when the
                // request completed.
                Console.WriteLine("State is: {0}", DanteAPI.DomainHandler.State);
            }
        }
    }

    /// <summary>
    /// A <see cref="DomainManagerCommand"/> that may be added to a <see cref="Domains.DomainHandler"/> <see cref="CommandInterpreter"/>.
    /// <para/>Gets the address of the most recent Domain Manager that was connected to.  Invokes <see cref="Domains.DomainHandler.RequestGetAddress(GetAddressRequest)"/>.
    /// </summary>
    internal sealed class GetAddressCommand : DomainManagerCommand
    {
        /// <summary>
        /// <see cref="Command.Cmd"/>
        /// </summary>
        public override Cmd Cmd => new Cmd(
            name: "GetAddress",
            desc: "Show the address of the connected Domain Manager",
            cmdDelegate: Execute);

        private void Execute()
        {
            // Port is formatted as at least four digits with leading zeros. For example, 80 prints
            // as 0080, and 2000 prints unchanged.
            DanteAPI.DomainHandler.RequestGetAddress(
                new GetAddressRequest { Callback = r => Console.WriteLine($"Address is {r.HostnameOrIpAddress}:{r.Port:D4}") });
        }
    }

    /// <summary>
    /// A <see cref="DomainManagerCommand"/> that may be added to a <see cref="Domains.DomainHandler"/> <see cref="CommandInterpreter"/>.
    /// <para/>Gets info about the current domain from the Domain Handler, showing the results in the Console.  Invokes <see cref="Domains.DomainHandler.RequestGetCurrentDomainInfo(GetCurrentDomainInfoRequest)"/>.
    /// </summary>
    internal sealed class GetCurrentDomainInfoCommand : DomainManagerCommand
    {
        /// <summary>
        /// <see cref="Command.Cmd"/>
        /// </summary>
        public override Cmd Cmd => new Cmd(
            name: "GetCurrentDomainInfo",
            desc: "Gets info about the current domain",
            cmdDelegate: Execute);

        private void Execute()
        {
            DomainHandler dh = DanteAPI.DomainHandler;
            GetCurrentDomainInfoRequest r = new GetCurrentDomainInfoRequest { Callback = OnGetCurrentDomainInfoCompleted };
            dh.RequestGetCurrentDomainInfo(r);
        }

        /// <summary>
        /// A null CurrentDomainInfo, for example when no domain is current or there is no
        /// connection, prints the handler state instead of domain details.
        /// </summary>
        private void OnGetCurrentDomainInfoCompleted(GetCurrentDomainInfoRequest r)
        {
            if (r.CurrentDomainInfo != null)
            {
                OutputDanteDomainInfoToConsole(domainInfo: r.CurrentDomainInfo);
            }
            else
            {
                Console.WriteLine("No domain info returned");
                Console.WriteLine("State is: {0}", DanteAPI.DomainHandler.State);
            }
        }
    }

    /// <summary>
    /// A <see cref="DomainManagerCommand"/> that may be added to a <see cref="Domains.DomainHandler"/> <see cref="CommandInterpreter"/>.
    /// <para/>Initiates a connection to the Domain Manager using the user name and password provided as CL input.  Calls <see cref="Domains.DomainHandler.RequestInitiateConnection(InitiateConnectionRequest)"/>.
    /// </summary>
    /// <example><code>InitiateConnection -u "username" -p "password"</code></example>
    internal sealed class InitiateConnectionCommand : DomainManagerCommand
    {
        /// <summary>
        /// <see cref="Command.Cmd"/>
        /// </summary>
        public override Cmd Cmd => new Cmd(
            name: "InitiateConnection",
            desc: "Initiate a connection to the domain manager",
            cmdDelegate: Execute,
            args: new[]
            {
                new MandatoryArgument(
                    name: "Username",
                    desc: "User name to connect with"),
                new MandatoryArgument(
                    name: "Password",
                    desc: "Password to connect with")
            });

        private void Execute(UserArgumentValues argVals)
        {
            // The Username and Password checks run in order, and a failed lookup of either returns
            // without sending any request.
            if (!argVals.GetValueForArgument("Username", out string username))
            {
                return;
            }

            if (!argVals.GetValueForArgument("Password", out string password))
            {
                return;
            }

            // The credentials go into the request as given. Only success or failure and the
            // request's own text are printed, never the password.
            DanteAPI.DomainHandler.RequestInitiateConnection(
                new InitiateConnectionRequest(username: username, password: password) { Callback = r => Console.WriteLine($"Request ({r}) {(r.WasSuccessful ? "succeeded" : "failed")}") });
        }
    }

    /// <summary>
    /// A <see cref="DomainManagerCommand"/> that may be added to a <see cref="Domains.DomainHandler"/> <see cref="CommandInterpreter"/>.
    /// <para/>Queries write permissions for the capability supplied as CL input.  Calls <see cref="Domains.DomainHandler.QueryWritePermissions(QueryWritePermissionRequest)"/>.
    /// </summary>
    /// <example><code>QueryWritePermission -c ReadDeviceSettings</code></example>
    internal sealed class QueryWritePermissionCommand : DomainManagerCommand
    {
        /// <summary>
        /// <see cref="Command.Cmd"/>
        /// </summary>
        public override Cmd Cmd => 
            new Cmd(
                name: "QueryWritePermission",
                desc: "Query whether the current user has write permission for a capability on a device",
                cmdDelegate: Execute,
                args: new Argument[]
                {
                    new OptionalArgument(
                        name: "Capability", 
                        desc: "The Dante capability"),
                    new OptionalArgument(
                        name: "DeviceName", 
                        desc: "The name of the device to query")
                });

        private void Execute(UserArgumentValues argVals)
        {
            // Both a missing capability and an unparseable one fall through to the capability
            // list, so a bare "QueryWritePermission" lists the valid names. Enum.TryParse is case
            // sensitive here and also accepts numeric strings, so "3" parses even if no member has
            // that value.
            if (!argVals.GetValueForArgument("Capability", out string capabilityString) || !Enum.TryParse(capabilityString, out DanteCapability capability))
            {
                ShowCapabilities();
                return;
            }

            // DeviceName is optional and its return value is ignored. When it is absent,
            // deviceName stays null and the request is sent without a device.
            argVals.GetValueForArgument("DeviceName", out string deviceName);
            QueryWritePermissionRequest queryWritePermissionRequest = new QueryWritePermissionRequest(capability: capability, deviceName: deviceName) { Callback = OnQueryWritePermissionCompleted };
            DanteAPI.DomainHandler.QueryWritePermissions(queryWritePermissionRequest);
        }

        private void ShowCapabilities()
        {
            Console.WriteLine("Dante capabilities are:");
            foreach (string capabilityName in Enum.GetNames(typeof(DanteCapability)))
            {
                Console.WriteLine(capabilityName);
            }
        }

        private void OnQueryWritePermissionCompleted(QueryWritePermissionRequest r)
        {
            // HasWritePermission is only read when the request succeeded. On failure the handler's
            // result string is shown instead.
            if (r.WasSuccessful)
            {
                string lvPermission = r.HasWritePermission ? "read/write" : "read only";
                // A null or empty device name in the reply is reported generically as "on a
                // device" rather than naming one.
                string lvForDevice = string.IsNullOrEmpty(r.DeviceName) ? "on a device" : $"on device {r.DeviceName}";
                Console.WriteLine("User has {0} permission for capability {1} {2}", lvPermission, r.Capability, lvForDevice);
            }
            else
            {
                Console.WriteLine("Failed to query write permissions with {0}", r.ResultString);
            }
        }
    }

    /// <summary>
    /// A <see cref="DomainManagerCommand"/> that may be added to a <see cref="Domains.DomainHandler"/> <see cref="CommandInterpreter"/>.
    /// <para/>Sets the current domain to the domain supplied as CL input.  Calls <see cref="Domains.DomainHandler.RequestSetCurrentDomain(SetCurrentDomainRequest)"/>.
    /// </summary>
    /// <example><code>SetCurrentDomain -n &lt;name or UUID&gt;</code></example>
    internal sealed class SetCurrentDomainCommand : DomainManagerCommand
    {
        /// <summary>
        /// <see cref="Command.Cmd"/>
        /// </summary>
        public override Cmd Cmd => new Cmd(
            name: "SetCurrentDomain",
            desc: "Sets the current domain",
            cmdDelegate: Execute,
            args: new Argument[]
            {
                new MandatoryArgument(
                    name: "Name",
                    desc: "Name of the domain to make current")
            });

        private void Execute(UserArgumentValues argVals)
        {
            if (!argVals.GetValueForArgument("Name", out string requestedDomainName))
            {
                return;
            }

            // The ad hoc case is sent by its fixed UUID rather than by name. Only other names go
            // through the name-based request below, which leaves resolving them to the domain
            // handler.
            if (requestedDomainName.IsAdHocDomainName())
            {
                DanteAPI.DomainHandler.RequestSetCurrentDomain(
                    new SetCurrentDomainRequest(
                        DanteDomainUuid.AdHoc)
                    {
                        Callback = r => Console.WriteLine($"Request ({r}) {(r.WasSuccessful ? "succeeded" : "failed")}")
                    });
            }
            else
            {
                // The user's text is passed through unchanged as a domain name. The example usage
                // allows a UUID here too, but this branch does no UUID parsing itself.
                DanteAPI.DomainHandler.RequestSetCurrentDomain(
                    new SetCurrentDomainRequest(
                        domainName: requestedDomainName)
                    {
                        Callback = r => Console.WriteLine($"Request ({r}) {(r.WasSuccessful ? "succeeded" : "failed")}")
                    });
            }
        }
    }

    /// <summary>
    /// A <see cref="DomainManagerCommand"/> that may be added to a <see cref="Domains.DomainHandler"/> <see cref="CommandInterpreter"/>.
    /// <para/>Manually sets the Domain Manager address, supplied as CL input.  Calls <see cref="Domains.DomainHandler.RequestSetManualDdm(SetManualDdmRequest)"/>.
    /// </summary>
    /// <example><code>SetManualDdm -h 127.0.0.1 -p 2000</code></example>
    internal sealed class SetManualDdmCommand : DomainManagerCommand
    {
        /// <summary>
        /// <see cref="Command.Cmd"/>
        /// </summary>
        public override Cmd Cmd => new Cmd(
            name: "SetManualDdm",
            desc: "Manually configures a Domain Manager connection, bypassing discovery.",
            cmdDelegate: Execute,
            args: new Argument[]
            {
                new MandatoryArgument(
                    name: "HostnameOrIpAddress",
                    desc: "Hostname or IP address to connect to"),
                new MandatoryArgument(
                    name: "Port",
                    desc: "Port to connect to")
            });

        private void Execute(UserArgumentValues argVals)
        {
            // If the host is missing, the method returns before the port is parsed.
            if (!argVals.GetValueForArgument("HostnameOrIpAddress", out string host))
            {
                return;
            }

            // Port is parsed as a 32-bit unsigned value but the request takes a ushort, so the
            // cast keeps only the low 16 bits. For example, 70000 becomes 4464 (70000 - 65536),
            // not an error.
            if (!argVals.GetUInt32ValueForArgument("Port", out uint port))
            {
                return;
            }

            // The request carries its own callback, so the outcome is printed when the handler
            // completes the request, not when this method returns.
            DanteAPI.DomainHandler.RequestSetManualDdm(
                new SetManualDdmRequest(hostnameOrIpAddress: host, port: (ushort)port) { Callback = r => Console.WriteLine($"Request ({r}) {(r.WasSuccessful ? "succeeded" : "failed")}") });
        }
    }

    /// <summary>
    /// A <see cref="DomainManagerCommand"/> that may be added to a <see cref="Domains.DomainHandler"/> <see cref="CommandInterpreter"/>.
    /// <para/>Commands the Domain Handler to start automatic discovery.  Calls <see cref="Domains.DomainHandler.RequestStartDiscovery(DomainHandlerRequest)"/>.
    /// </summary>
    internal sealed class StartDiscoveryCommand : DomainManagerCommand
    {
        /// <summary>
        /// <see cref="Command.Cmd"/>
        /// </summary>
        public override Cmd Cmd =>
            new Cmd(
                name: "STArtDiscovery",
                desc: "Start automatic discovery of DDM",
                cmdDelegate: Execute);

        private void Execute()
        {
            DanteAPI.DomainHandler.RequestStartDiscovery(
                new DomainHandlerRequest { Callback = r => Console.WriteLine($"Request ({r}) {(r.WasSuccessful ? "succeeded" : "failed")}") });
        }
    }
    
    /// <summary>
    /// A <see cref="DomainManagerCommand"/> that may be added to a <see cref="Domains.DomainHandler"/> <see cref="CommandInterpreter"/>.
    /// <para/>Gets the current <see cref="Domains.DomainHandler.State"/>.
    /// </summary>
    internal sealed class StateCommand : DomainManagerCommand
    {
        /// <summary>
        /// <see cref="Command.Cmd"/>
        /// </summary>
        public override Cmd Cmd => new Cmd(
            name: "State",
            desc: "Show state of domain handler",
            cmdDelegate: Execute);

        /// <summary>
        /// The state is read synchronously. Unlike the other commands here, no request or callback
        /// is involved.
        /// </summary>
        private void Execute()
        {
            Console.WriteLine("State is: {0}", DanteAPI.DomainHandler.State);
        }
    }

    /// <summary>
    /// A <see cref="DomainManagerCommand"/> that may be added to a <see cref="Domains.DomainHandler"/> <see cref="CommandInterpreter"/>.
    /// <para/>Commands the Domain Handler to stop automatic discovery.  Calls <see cref="Domains.DomainHandler.RequestStopDiscovery(DomainHandlerRequest)"/>.
    /// </summary>
    internal sealed class StopDiscoveryCommand : DomainManagerCommand
    {
        /// <summary>
        /// <see cref="Command.Cmd"/>
        /// </summary>
        public override Cmd Cmd =>
            new Cmd(
                name: "STOpDiscovery",
                desc: "Stop automatic discovery of DDM",
                cmdDelegate: Execute);

        private void Execute()
        {
            DanteAPI.DomainHandler.RequestStopDiscovery(
                new DomainHandlerRequest { Callback = r => Console.WriteLine($"Request ({r}) {(r.WasSuccessful ? "succeeded" : "failed")}") });
        }
    }

    /// <summary>
    /// A <see cref="ConMonCommand"/> that may be added to a <see cref="ConMon.ConMonCommandInterpreterBase{TCommandBase}"/> or <see cref="ConMon.ConMonCommandInterpreter"/>.
    /// <para/>Displays the names, state, and number of subscriptions to the Channel Monitor.
    /// </summary>
    internal sealed class ClientStateCommand : ConMonCommand
    {
        /// <summary>
        /// The table is built once and shared by all instances. Each column reads the client live
        /// at tabulation time, so rows always reflect current state. Every column dereferences
        /// ChannelRegistrar or GlobalChannelSubscriber, so those must be set on the client when
        /// this runs.
        /// </summary>
        private static readonly Tabulator<Client> TABULATOR = new Tabulator<Client>(new ColumnDefinition<Client>[]
        {
            new ColumnDefinition<Client>("name", c => c.Name),
            new ColumnDefinition<Client>("state", c => c.State),
            new ColumnDefinition<Client>("rx ctrl?", c => c.ChannelRegistrar.ReceivingControlMessages.ToCheckMarkString()),
            new ColumnDefinition<Client>("rx mon", c => c.ChannelRegistrar.InboundMonitoringChannels.AsString()),
            new ColumnDefinition<Client>("tx mon", c => c.ChannelRegistrar.OutboundMonitoringChannels.AsString()),
            new ColumnDefinition<Client>("num subs", c => c.NumSubscriptions),
            new ColumnDefinition<Client>("max subs", c => c.MaxSubscriptions),
            new ColumnDefinition<Client>("global subs", c => c.GlobalChannelSubscriber.AllSubscriptions.AsString()),
        });

        /// <summary>
        /// <see cref="ConMon.ConMonCommandInterpreter.ConMonCommandInterpreterBase{TCommandBase}.InterpreterCommands"/>
        /// </summary>
        public override CmdBase Cmd => new Cmd(
            name: "STate",
            desc: "Show client state.",
            cmdDelegate: Execute);

        private void Execute()
        {
            // The single monitoring client is wrapped in a one-element array because the tabulator
            // works on sequences.
            Console.WriteLine(TABULATOR.Tabulate(new[] {DanteAPI.ConMonClient}, false));
        }
    }
}
