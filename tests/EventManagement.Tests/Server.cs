using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.EventManagement;
using PRIRORA.IOActionManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.ProjectLib;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;
using Xunit;

namespace EventManagement.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        public TestAssigner() : base(256, 1024) { }
    }

    /// <summary>A console function an event destination drives: records what it is sent.</summary>
    internal sealed class ConsoleFunction : AssignerFunction
    {
        private readonly List<ValueEventArgs> inputs = new List<ValueEventArgs>();

        public ConsoleFunction(string name) : base(name, AssignerRegularity.Global, 0, 0, DisplayAs.Text) { }

        protected override void Input(ValueEventArgs e) { lock (inputs) inputs.Add(e); }

        public SwitchEventType[] Switches() { lock (inputs) return inputs.OfType<SwitchValueEventArgs>().Select(s => s.SwitchValue).ToArray(); }
    }

    /// <summary>The cue list as the audio server's cue manager gives its actions to the event manager: one output action.</summary>
    internal sealed class CueList : IIOActionProvider
    {
        public OutputAction Action;

        public MultiInputActionsConfiguration GetInputActions(int cueUniqueId) => null;
        public InputAction FindInputAction(int cueUniqueId, int actionIndex) => null;
        public MultiOutputActionsConfiguration GetOutputActions(int cueUniqueId) => null;
        public OutputAction FindOutputAction(int cueUniqueId, int actionIndex) => Action;
    }

    /// <summary>
    /// The audio server's event manager with its project client (as Project.InitClient makes it, which
    /// Mono cannot run: its WCF binding needs reliable sessions), and a client's controls on the event
    /// manager's functions, as the setup menu's event pages (196) assign them.
    /// </summary>
    internal static class Server
    {
        public static readonly Client Client;
        public static readonly EventManager Manager;
        private static readonly EventAssignerControl newEvent;
        private static readonly EventAssignerControl selectedEvent;

        static Server()
        {
            new TestAssigner();
            new PRIRORA.RalneRen.Platform.PathNumberMapViewer.PathNumMapViewer();
            Client = new Client(ComponentType.AudioServer, "Group1", 1, 42);
            Client.SetAllowedLoadOrderedProjectItemNames(new[] { "Event List" });
            typeof(PRIRORA.ProjectLib.Project).GetProperty("Client").SetValue(PRIRORA.ProjectLib.Project.Instance, Client);
            Manager = EventManager.Instance;
            Client.CurrentClientState = ClientState.Ready;
            newEvent = new EventAssignerControl("NewEvent", AssignerRegularity.Global, 0, 0);
            selectedEvent = new EventAssignerControl("SelectedEvent", AssignerRegularity.Global, 0, 0);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(newEvent, "EventManagerNew", AssignerRegularity.EventManager, 0, 0, AssignerFunctionLocation.Local);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(selectedEvent, "EventManagerSelected", AssignerRegularity.EventManager, 0, 0, AssignerFunctionLocation.Local);
        }

        /// <summary>Presses New; the new event is the selected one.</summary>
        public static Event NewEvent()
        {
            lock (newEvent)
            {
                newEvent.Send(SwitchValueEventArgs.Press);
                newEvent.Send(SwitchValueEventArgs.Release);
                return Manager.SelectedEvent;
            }
        }

        public static void Send(EventCmdValueEventArgs command) => selectedEvent.Send(command);

        public static EventSource AddSource(Event evt, EventSourceType type)
        {
            Send(new AddEventSourceValueEventArgs(evt.UniqueId));
            EventSource source = evt.GetEventSourceAtIndex(evt.EventSourceCount() - 1);
            Send(new SetEventSourceTypeValueEventArgs(evt.UniqueId, source.UniqueId, type));
            return source;
        }

        public static EventDestination AddDestination(Event evt, EventDestinationType type)
        {
            Send(new AddEventDestinationValueEventArgs(evt.UniqueId));
            EventDestination destination = evt.GetEventDestinationAtIndex(evt.EventDestinationCount() - 1);
            Send(new SetEventDestinationTypeValueEventArgs(evt.UniqueId, destination.UniqueId, type));
            return destination;
        }

        /// <summary>A console function destination that turns the named function on while the event is active.</summary>
        public static void DriveFunction(Event evt, EventDestination destination, string function) =>
            Send(new ConfigureEventDestinationValueEventArgs(evt.UniqueId, destination.UniqueId,
                new FunctionEventDestinationSettingsValueEventArgs(evt.RoutingId, destination.RoutingId, true, false,
                    new NetworkFunctionId(function, AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Local), function,
                    FunctionDestinationOption.OnDirectOnly, false)));

        /// <summary>The event list's data as the project server asks the client for it.</summary>
        public static byte[] Save()
        {
            IProjectClient client = Client;
            client.NotifyCommandModeChange(CommandMode.Save);
            try { return client.SaveProjectItem("Event List", SaveRequestDataMode.SaveCurrentDataIfAny); }
            finally { client.NotifyCommandModeChange(CommandMode.Reset); }
        }

        /// <summary>Loads the event list's data as the project server hands it to the client.</summary>
        public static void Load(byte[] data)
        {
            IProjectClient client = Client;
            client.NotifyCommandModeChange(CommandMode.Load);
            try { client.LoadProjectItem("Event List", data); }
            finally { client.NotifyCommandModeChange(CommandMode.Reset); }
        }

        /// <summary>Switches a console function source on or off, as the setup menu's source test button does.</summary>
        public static void Test(Event evt, EventSource source, bool on) =>
            Send(new TestEventSourceValueEventArgs(evt.UniqueId, source.UniqueId, on));

        public static bool IsActive(Event evt) => evt.CollateEventValueEventArgs().State;

        /// <summary>Long enough for a source's status to have reached its event (its delivery thread).</summary>
        public static void Settle() => Thread.Sleep(300);

        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(20);
            Assert.True(condition());
        }
    }
}
