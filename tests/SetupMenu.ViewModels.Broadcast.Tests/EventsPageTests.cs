using System;
using System.Collections.Generic;
using System.Linq;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.QuickControlLabels.Data;
using PRIRORA.SetupMenu.ViewModels.Broadcast.EventManagement;
using Xunit;

namespace SetupMenu.ViewModels.Broadcast.Tests
{
    /// <summary>Stands in for a function of the audio server's event manager: what the page's controls send it.</summary>
    internal sealed class RecordingFunction : AssignerFunction, IEndsJoins
    {
        private readonly List<ValueEventArgs> received = new List<ValueEventArgs>();

        public RecordingFunction(FunctionId id) : base(id, DisplayAs.TextBox) { }

        public bool Joined { get; private set; }

        public IReadOnlyList<ValueEventArgs> Received { get { lock (received) return received.ToList(); } }

        public void JoinEnded() => Joined = true;

        protected override void Input(ValueEventArgs e) { lock (received) received.Add(e); }
    }

    /// <summary>
    /// The setup menu's events page as its start loads it, its controls joined to the audio server's event manager
    /// functions as the main screen's event manager groups pair them (Manager.New to EventManagerNew, the event list
    /// display to EventManagerList). A process holds one page (its controls have fixed ids), so the tests share it.
    /// </summary>
    internal sealed class EventsPage
    {
        private static readonly Lazy<EventsPage> instance = new Lazy<EventsPage>(() => new EventsPage());

        public static EventsPage Instance => instance.Value;

        public readonly EventManagerViewModel Events;
        public readonly RecordingFunction New;
        private readonly ServerFunction list;

        private EventsPage()
        {
            TestMenu.Start();
            New = new RecordingFunction(new FunctionId("EventManagerNew", AssignerRegularity.Global, 0, 0));
            list = new ServerFunction(new FunctionId("EventManagerList", AssignerRegularity.Global, 0, 0));
            EventManagerViewModel events = null;
            TestMenu.OnUi(() =>
            {
                events = new EventManagerViewModel(new QuickControlLabelsViewModel());
                events.Load();
                Join("Manager.New", New.Id);
                Join("Manager.EventListDisplay", list.Id);
            });
            Events = events;
            Assert.True(TestMenu.Eventually(() => New.Joined && list.JoinsEnded == 1));
        }

        private static void Join(string control, FunctionId function) =>
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(new ControlId(control, AssignerRegularity.Regular, 1, 0), AssignerControlLocation.Local,
                function, AssignerFunctionLocation.Local);

        /// <summary>The event manager's list of events, as it sends it to the page.</summary>
        public void ShowEvents(params (int id, string name, bool enabled)[] events) => TestMenu.OnUi(() =>
            list.SendToDisplays(new EventListValueEventArgs(events.Select(e => new EventValueEventArgs(e.id, e.id, e.name,
                EventType.UserKey, default(EventTriggerType), e.enabled, false, true, true, null, null, 0)).ToList())));
    }

    public class EventsPageTests
    {
        // The events page adding an event, as the page joins the event manager: the New button sends the event manager a
        // press, and the event it then lists is shown on the page under its name.
        [Fact]
        public void NewAddsTheEventTheManagerLists()
        {
            var page = EventsPage.Instance;
            var events = page.Events;
            page.ShowEvents((1, "Red light", true));
            Assert.True(TestMenu.Eventually(() => events.ListViewModel.EventList.Count == 1));

            TestMenu.OnUi(() => events.New.SendPress());
            Assert.True(TestMenu.Eventually(() => page.New.Received.OfType<SwitchValueEventArgs>().Any()));

            page.ShowEvents((1, "Red light", true), (2, "Event 2", true));
            Assert.True(TestMenu.Eventually(() => events.ListViewModel.EventList.Count == 2));
            Assert.Equal(new[] { "Red light", "Event 2" }, events.ListViewModel.EventList.Select(e => e.Name));
        }
    
        // The page's rules over its events: an event marked for editing is marked once however often it is asked, and
        // leaving edit mode clears the marks; an event whose enabled state the manager turns is reported by its id.
        [Fact]
        public void EditMarksAndEnabledStatesFollowThePageRules()
        {
            var page = EventsPage.Instance;
            var events = page.Events;
            var turned = new List<int>();
            events.EventEnabledStateChanged += (s, e) => turned.Add(e.IntValue);
            page.ShowEvents((5, "Blue light", true));
            Assert.True(TestMenu.Eventually(() => events.ListViewModel.EventWithUniqueId(5) != null));
            TestMenu.OnUi(() => turned.Clear());
            page.ShowEvents((5, "Blue light", false));
            Assert.True(TestMenu.Eventually(() => turned.Contains(5)));

            TestMenu.OnUi(() =>
            {
                events.ToggleEditMode();
                events.SetIsEditingEvent(5);
                events.SetIsEditingEvent(5);
            });
            Assert.Equal(new[] { 5 }, events.EditingEventIds);
            TestMenu.OnUi(() => events.ToggleEditMode());
            Assert.Equal((false, 0), (events.IsEditModeOn, events.EditingEventIds.Count));
        }
    }
}
