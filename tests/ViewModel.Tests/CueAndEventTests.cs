using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.TimecodeLib;
using ViewModel.Tests.IOAndLicence;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.CueAutomation;
using PRIRORA.ViewModel.Events;
using DraneNo.IODevice.ViewModels.Tests;
using Xunit;

namespace ViewModel.Tests.CueAndEvent
{
    /// <summary>Stands in for an automation function of the audio server: what its controls send it.</summary>
    internal sealed class RecordingFunction : AssignerFunction, IEndsJoins
    {
        private readonly List<ValueEventArgs> received = new List<ValueEventArgs>();

        public RecordingFunction(FunctionId id) : base(id, DisplayAs.TextBox) { }

        public bool Joined { get; private set; }

        public IReadOnlyList<ValueEventArgs> Received { get { lock (received) return received.ToList(); } }

        public void JoinEnded() => Joined = true;

        protected override void Input(ValueEventArgs e) { lock (received) received.Add(e); }
    }

    public class CueAndEventTests
    {
        private static void Join(ControlId control, AssignerFunction function) =>
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(control, AssignerControlLocation.Local, function.Id, AssignerFunctionLocation.Local);

        // The small automation panel as its groups join it: the cue navigator shows a new cue in the cue list (its fade
        // time, and its auto transition time as timecode), the fire switch goes to the navigator's fire function, the
        // fired cue is shown as the running one (Now), and its fade and transition progress follow the cue progress.
        [Fact]
        public void ACueAddedIsFiredAndItsFadeFollowsTheCueProgress()
        {
            TestMenu.Start();
            SettingsViewerStart.Start();
            var display = new RecordingFunction(new FunctionId("Cue Navigator Display", AssignerRegularity.FunctionInput, 0, 0));
            var progress = new RecordingFunction(new FunctionId("Cue Navigator Progress", AssignerRegularity.FunctionInput, 0, 0));
            var fire = new RecordingFunction(new FunctionId("Cue Navigator Fire", AssignerRegularity.FunctionInput, 0, 0));
            SmallAutomationViewModel automation = null;
            TestMenu.OnUi(() =>
            {
                automation = new SmallAutomationViewModel(false);
                automation.Load();
                Join(new ControlId("CueListDetails", AssignerRegularity.LiveControl, 1, 0), display);
                Join(new ControlId("CueProgress", AssignerRegularity.LiveControl, 1, 0), progress);
                Join(automation.FireSelectedCueViewModel.ControlId, fire);
            });
            Assert.True(TestMenu.Eventually(() => display.Joined && progress.Joined && fire.Joined));

            var cue = new CueValueEventArgs
            {
                UniqueId = 7, CueNumber = "1", SceneName = "Opening", CrossfadeTime = 2.5, GroupId = new CueGroupId(0),
                AutoTransitionTime = new Timecode(new CFrameRate(eFrameRate._30fps), 0, 0, 1, 12),
            };
            TestMenu.OnUi(() => display.SendToDisplays(new CueNavigatorValueEventArgs { CueList = { cue }, SelectedCueId = 7 }));
            Assert.True(TestMenu.Eventually(() => automation.CueListViewModel.NonSkippedCueList.Count == 1));
            var added = automation.CueListViewModel.NonSkippedCueList.Single();
            Assert.Equal(("Opening", 2.5, "00:00:01:12"), (added.SceneName, added.FadeTime, added.TransitionTimeString));
            Assert.Equal(CueViewModel.CueStatus.Selected, added.Status);

            TestMenu.OnUi(() => automation.FireSelectedCueViewModel.SendPress());
            Assert.True(TestMenu.Eventually(() => fire.Received.Count > 0));
            TestMenu.OnUi(() => display.SendToDisplays(new CueNavigatorValueEventArgs { CueList = { cue }, SelectedCueId = 7, CurrentCueId = 7 }));
            Assert.True(TestMenu.Eventually(() => automation.SmallCueControlViewModel.MainCues[0]?.Status == CueViewModel.CueStatus.Now));

            TestMenu.OnUi(() => progress.SendToDisplays(new CueNavigatorCrossfadeTransitionProgressValueEventArgs(7, 0.4, 0.25)));
            var running = automation.SmallCueControlViewModel.MainCues[0];
            Assert.True(TestMenu.Eventually(() => running.FadeProgressValue == 0.4));
            Assert.Equal(0.25, running.TransitionProgressValue);
        }

        // The event manager's event list: an event it lists is added to the list, with each module's settings made as
        // the kind that the settings name (here a GPI output destination).
        [Fact]
        public void AnEventTheEventManagerListsIsAddedWithItsModulesSettings()
        {
            TestMenu.Start();
            var eventList = new RecordingFunction(new FunctionId("EventManagerEventList", AssignerRegularity.Global, 0, 0));
            EventListDisplayViewModel events = null;
            TestMenu.OnUi(() =>
            {
                events = new EventListDisplayViewModel();
                events.BuildAssignerControl(new AssignerScope { Regularity = AssignerRegularity.Global }, "EventList");
                Join(events.ControlId, eventList);
            });
            Assert.True(TestMenu.Eventually(() => eventList.Joined));

            var go = new EventValueEventArgs(4, 40, "Go lights", EventType.AutomationOutput, default(EventTriggerType), true, false, true, true, null, null, 0);
            go.Destinations.Add(new EventDestinationValueEventArgs(1, EventDestinationType.GpOutput,
                new GpiEventDestinationSettingsValueEventArgs(40, 41, true, false, GpiOutputAction.Pulse, true)));
            TestMenu.OnUi(() => eventList.SendToDisplays(new EventListValueEventArgs(new List<EventValueEventArgs> { go })));

            Assert.True(TestMenu.Eventually(() => events.EventWithUniqueId(4) != null));
            var added = events.EventWithUniqueId(4);
            Assert.Equal("Go lights", added.Name);
            var gpo = Assert.IsType<GpiEventDestinationSettings>(added.Destinations.Single().Settings);
            Assert.Equal((GpiOutputAction.Pulse, true), (gpo.Action, gpo.Inverted));
        }
    }
}
