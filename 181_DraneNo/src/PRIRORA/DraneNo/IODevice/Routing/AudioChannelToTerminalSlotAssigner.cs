/*
 * A shared MEF part that assigns a Dante device's audio sources and destinations to slots on a
 * terminal built from the device's host ID. The constructor subscribes to the register's
 * RegisteredRoutablesAgainstDevice event, and all work happens in that handler. The handler
 * registers sources first, then destinations, each with a starting value of 0. After both are
 * registered, it raises DeviceTerminalSlotAssignmentsChanged with the device's network address, so
 * listeners react only once the device's assignments are complete.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

using PRIRORA.DanteRouting;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.RoutingEngine.Streaming;

namespace PRIRORA.DraneNo.IODevice.Routing
{
    [Export(typeof (IAnnouncesDeviceTerminalSlotAssignmentChanges))]
    [Export(typeof (DeviceComponentBuilder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class AudioChannelToTerminalSlotAssigner
        : DeviceComponentBuilder, IAnnouncesDeviceTerminalSlotAssignmentChanges
    {
        /// <summary>
        /// MEF supplies the register. The subscription made here is never removed, so the handler
        /// runs for every device registration raised afterwards.
        /// </summary>
        [ImportingConstructor]
        public AudioChannelToTerminalSlotAssigner(
            IRegistersRoutablesAgainstChannelDrivers routablesToChannelDriversRegister)
        {
            PriroraAssert.Assert(routablesToChannelDriversRegister != null);

            routablesToChannelDriversRegister.RegisteredRoutablesAgainstDevice += OnRegisteredRoutablesAgainstDevice;
        }

        static readonly SeverityTraceSource trace = new SeverityTraceSource($"{nameof (AudioChannelToTerminalSlotAssigner)}", SourceLevels.Information);

        void OnRegisteredRoutablesAgainstDevice(object sender, DeviceAudioSourcesAndDestsEventArgs e)
        {
            var danteDevice = e.DanteDevice;
            // The device's NetHost is cast to Domain. Its address gives the host ID used to build
            // the terminal and is also the value reported to listeners.
            var netAddress  = ((Domain) danteDevice.NetHost).Address;
            var terminal    = RemoteHostExtensions.BuildDanteTerminal(netAddress.HostID);

            trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                $"Registering {e.Sources.Length} sources at the Terminal for {danteDevice.Name}");
            // Each Sources and Dests access returns a new array copy, so the counts traced above
            // match the arrays registered here.
            RegisterSources(terminal, e.Sources);

            trace.TraceEvent(
                TraceEventType.Verbose,
                0,
                $"Registering {e.Dests.Length} dests at the Terminal for {danteDevice.Name}");
            RegisterDests(terminal, e.Dests);

            // This is raised last, after both source and destination registration have returned.
            OnDeviceTerminalSlotAssignmentsChanged(new RegistrationEventArgs<Address>(netAddress));
        }

        void RegisterSources(Terminal terminal, IEnumerable<IDanteAudioSource> sources)
        {
            // The assertion requires a non-null sequence with no null elements.
            PriroraAssert.Assert(sources != null && PriroraAssert.ForAll(sources, source => source != null));

            DanteAudioSlotAssignmentRegistry.Sources.RegisterIncrementalAssignmentsAtTerminal(terminal, sources, 0u);
        }

        void RegisterDests(Terminal terminal, IEnumerable<IDanteAudioDest> dests)
        {
            PriroraAssert.Assert( dests != null && PriroraAssert.ForAll(dests, dest => dest != null) );

            DanteAudioSlotAssignmentRegistry.Dests.RegisterIncrementalAssignmentsAtTerminal(terminal, dests, 0u);
        }

        public event EventHandler<RegistrationEventArgs<Address>> DeviceTerminalSlotAssignmentsChanged;

        void OnDeviceTerminalSlotAssignmentsChanged(RegistrationEventArgs<Address> e)
        {
            // With no subscribers, the null-conditional call does nothing.
            DeviceTerminalSlotAssignmentsChanged?.Invoke(this, e);
        }
    }
}
