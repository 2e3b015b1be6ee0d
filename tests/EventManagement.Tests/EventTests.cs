using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.EventManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.EventLib;
using PRIRORA.ProjectLib;
using PRIRORA.TalbeVik.OutputActionLib;
using Xunit;

namespace EventManagement.Tests
{
    [Collection("Event manager")]
    public class EventTests
    {
        [Fact]
        public void A_user_key_press_reaches_the_event_s_console_function_destination()
        {
            Event evt = Server.NewEvent();
            var target = new ConsoleFunction("EventTarget1");
            Server.AddSource(evt, EventSourceType.UserKey);
            EventDestination destination = Server.AddDestination(evt, EventDestinationType.ConsoleFunction);
            Server.DriveFunction(evt, destination, "EventTarget1");

            // The user key the event's trigger function is on (as a client assigns it).
            var key = new EventAssignerControl("UserKey1", AssignerRegularity.Global, 0, 0);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(key, "TriggerEvent", AssignerRegularity.Cue, evt.RoutingId, 0, AssignerFunctionLocation.Local);
            key.Send(SwitchValueEventArgs.Press);

            Server.WaitFor(() => target.Switches().Contains(SwitchEventType.On));
        }

        [Fact]
        public void A_user_key_that_follows_its_switch_turns_the_event_off_again_when_released()
        {
            Event evt = Server.NewEvent();
            EventSource source = Server.AddSource(evt, EventSourceType.UserKey);
            Server.Send(new ConfigureEventSourceValueEventArgs(evt.UniqueId, source.UniqueId, new UserKeyEventSourceSettingsValueEventArgs(
                evt.RoutingId, source.RoutingId, true, false, UserKeyAction.Off, false, false)));
            var key = new EventAssignerControl("UserKey2", AssignerRegularity.Global, 0, 0);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(key, "TriggerEvent", AssignerRegularity.Cue, evt.RoutingId, 0, AssignerFunctionLocation.Local);

            key.Send(SwitchValueEventArgs.Press);
            Server.WaitFor(() => Server.IsActive(evt));
            key.Send(SwitchValueEventArgs.Release);
            Server.WaitFor(() => !Server.IsActive(evt));
        }

        [Fact]
        public void A_cue_action_source_reattached_after_a_load_passes_a_fire_on_to_the_new_action_s_own_callback()
        {
            Event evt = Server.NewEvent();
            EventSource source = Server.AddSource(evt, EventSourceType.AutomationOutput);
            var fired = new List<string>();
            var cues = new CueList { Action = new EventOutputAction(1, new EventInfo(), true, false) { DoFire = uid => fired.Add("old") } };
            Server.Manager.IOActionProvider = cues;
            Server.Send(new ConfigureEventSourceValueEventArgs(evt.UniqueId, source.UniqueId,
                new CueEventSourceSettingsValueEventArgs(evt.RoutingId, source.RoutingId, true, false, 7, 0, false)));

            // A load brings the cue list with a new action; returning to Reset re-attaches the sources.
            cues.Action = new EventOutputAction(1, new EventInfo(), true, false) { DoFire = uid => fired.Add("new") };
            IProjectClient client = Server.Client;
            client.NotifyCommandModeChange(CommandMode.Load);
            client.NotifyCommandModeChange(CommandMode.Reset);
            cues.Action.Fire();

            Assert.Equal(new[] { "new" }, fired);
        }
    
        [Fact]
        public void The_event_list_saved_by_the_project_client_loads_back_with_its_modules_and_their_settings()
        {
            Event evt = Server.NewEvent();
            Server.Send(new SetEventNameValueEventArgs(evt.UniqueId, "Mic live"));
            Server.AddSource(evt, EventSourceType.UserKey);
            Server.DriveFunction(evt, Server.AddDestination(evt, EventDestinationType.ConsoleFunction), "EventTarget2");

            byte[] data = Server.Save();
            // The event list is stored with the data contract LZ4 scheme.
            Assert.True(ClientDataHeader.GetSerializationScheme(data, out MementoSerializationScheme scheme));
            Assert.Equal(MementoSerializationScheme.DataContractBinaryLz4Compressed, scheme);
            Server.Send(new DeleteEventValueEventArgs(evt.UniqueId));
            Assert.Null(Server.Manager.FindEventByUniqueId(evt.UniqueId));
            Server.Load(data);

            Event loaded = Server.Manager.FindEventByUniqueId(evt.UniqueId);
            Assert.Equal(("Mic live", evt.RoutingId), (loaded.Name, loaded.RoutingId));
            Assert.Equal(EventSourceType.UserKey, loaded.GetEventSourceAtIndex(0).Type);
            var settings = (FunctionEventDestinationSettingsValueEventArgs)loaded.GetEventDestinationAtIndex(0).CollateEventDestinationValueEventArgs().Settings;
            Assert.Equal(("EventTarget2", FunctionDestinationOption.OnDirectOnly), (settings.FunctionId.Name, settings.Option));
        }
    
        [Fact]
        public void An_all_sources_event_waits_for_every_source_and_an_any_one_event_for_the_first()
        {
            Event all = Server.NewEvent();
            Server.Send(new SetEventTriggerTypeValueEventArgs(all.UniqueId, EventTriggerType.All));
            EventSource first = Server.AddSource(all, EventSourceType.ConsoleFunction);
            EventSource second = Server.AddSource(all, EventSourceType.ConsoleFunction);
            Event anyOne = Server.NewEvent();
            Server.Send(new SetEventTriggerTypeValueEventArgs(anyOne.UniqueId, EventTriggerType.AnyOne));
            EventSource only = Server.AddSource(anyOne, EventSourceType.ConsoleFunction);
            Server.AddSource(anyOne, EventSourceType.ConsoleFunction);

            Server.Test(all, first, true);
            Server.Test(anyOne, only, true);
            Server.WaitFor(() => Server.IsActive(anyOne));
            Assert.False(Server.IsActive(all));

            Server.Test(all, second, true);
            Server.WaitFor(() => Server.IsActive(all));
        }

        [Fact]
        public void Sources_whose_status_is_ignored_or_that_are_disabled_leave_the_event_inactive()
        {
            Event evt = Server.NewEvent();
            Server.Send(new SetEventTriggerTypeValueEventArgs(evt.UniqueId, EventTriggerType.AnyOne));
            EventSource ignored = Server.AddSource(evt, EventSourceType.ConsoleFunction);
            EventSource disabled = Server.AddSource(evt, EventSourceType.ConsoleFunction);
            Server.Send(new ConfigureEventSourceValueEventArgs(evt.UniqueId, ignored.UniqueId, new FunctionEventSourceSettingsValueEventArgs(
                evt.RoutingId, ignored.RoutingId, true, false, null, "", false, sourceStatusIsIgnored: true, sourceIsEventTally: false)));
            Server.Send(new ConfigureEventSourceValueEventArgs(evt.UniqueId, disabled.UniqueId, new FunctionEventSourceSettingsValueEventArgs(
                evt.RoutingId, disabled.RoutingId, false, false, null, "", false, sourceStatusIsIgnored: false, sourceIsEventTally: false)));

            Server.Test(evt, ignored, true);
            Server.Test(evt, disabled, true);
            Server.Settle();

            Assert.False(Server.IsActive(evt));
        }

        [Fact]
        public void A_disabled_event_turns_active_but_drives_none_of_its_destinations()
        {
            Event evt = Server.NewEvent();
            var target = new ConsoleFunction("EventTarget3");
            EventSource source = Server.AddSource(evt, EventSourceType.ConsoleFunction);
            Server.DriveFunction(evt, Server.AddDestination(evt, EventDestinationType.ConsoleFunction), "EventTarget3");
            Server.Send(new SetEventEnabledValueEventArgs(evt.UniqueId, false));

            Server.Test(evt, source, true);
            Server.WaitFor(() => Server.IsActive(evt));
            Server.Settle();

            Assert.Empty(target.Switches());
        }

        [Fact]
        public void A_duplicate_takes_the_next_free_name_and_copies_of_the_modules_with_their_settings()
        {
            Event evt = Server.NewEvent();
            Server.Send(new SetEventNameValueEventArgs(evt.UniqueId, "Stage cue"));
            Server.AddSource(evt, EventSourceType.UserKey);
            Server.DriveFunction(evt, Server.AddDestination(evt, EventDestinationType.ConsoleFunction), "EventTarget4");

            Server.Send(new DuplicateEventValueEventArgs(evt.UniqueId));
            Event copy = Server.Manager.SelectedEvent;
            Server.Send(new DuplicateEventValueEventArgs(evt.UniqueId));

            Assert.Equal(("Stage cue (1)", "Stage cue (2)"), (copy.Name, Server.Manager.SelectedEvent.Name));
            Assert.NotEqual(evt.RoutingId, copy.RoutingId);
            Assert.Equal(EventSourceType.UserKey, copy.GetEventSourceAtIndex(0).Type);
            var settings = (FunctionEventDestinationSettingsValueEventArgs)copy.GetEventDestinationAtIndex(0).CollateEventDestinationValueEventArgs().Settings;
            Assert.Equal("EventTarget4", settings.FunctionId.Name);
        }

        [Fact]
        public void Event_lists_of_older_versions_are_brought_up_to_date_on_load_and_newer_ones_refused()
        {
            Event evt = Server.NewEvent();
            EventDestination function = Server.AddDestination(evt, EventDestinationType.ConsoleFunction);
            Server.Send(new ConfigureEventDestinationValueEventArgs(evt.UniqueId, function.UniqueId,
                new FunctionEventDestinationSettingsValueEventArgs(evt.RoutingId, function.RoutingId, true, false,
                    new NetworkFunctionId("EventTarget5", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Local), "EventTarget5",
                    FunctionDestinationOption.None, false)));
            Server.AddDestination(evt, EventDestinationType.TSL4);
            IProjectItem item = Server.Manager;
            item.Save(out ProjectItemMemento saved);
            item.Save(out ProjectItemMemento savedAgain);

            // The event list as version 1.1 saved it.
            item.Load(new ProjectItemMemento(saved.Memento, saved.Name, saved.Filename, 1, 1, false));

            Event loaded = Server.Manager.FindEventByUniqueId(evt.UniqueId);
            Assert.Equal(1, loaded.EventDestinationCount());
            var settings = (FunctionEventDestinationSettingsValueEventArgs)loaded.GetEventDestinationAtIndex(0).CollateEventDestinationValueEventArgs().Settings;
            Assert.Equal(FunctionDestinationOption.Press, settings.Option);
            // So is the list as 0.5, older still, saved it, though its minor number is above 1.
            item.Load(new ProjectItemMemento(savedAgain.Memento, saved.Name, saved.Filename, 0, 5, false));
            loaded = Server.Manager.FindEventByUniqueId(evt.UniqueId);
            Assert.Equal(1, loaded.EventDestinationCount());
            settings = (FunctionEventDestinationSettingsValueEventArgs)loaded.GetEventDestinationAtIndex(0).CollateEventDestinationValueEventArgs().Settings;
            Assert.Equal(FunctionDestinationOption.Press, settings.Option);
            // This version's event list data is 3.3: data of a newer major version is refused.
            Assert.False(item.CheckValidDataVersion(4));
        }
    }
}
