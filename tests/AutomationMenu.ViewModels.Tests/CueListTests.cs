using System;
using System.Collections.Generic;
using System.Linq;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.AutomationMenu.ViewModels;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.CueAutomation;
using Xunit;

namespace AutomationMenu.ViewModels.Tests
{
    /// <summary>Stands in for a function of the audio server (the cue navigator, the event manager's lists): what the menu's controls send it.</summary>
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
    /// The automation menu as its start loads it, joined to a cue navigator and its progress. A process holds one menu
    /// (its controls have fixed ids), so the tests share it; each sends the cue list it needs.
    /// </summary>
    internal sealed class Menu
    {
        private static readonly Lazy<Menu> instance = new Lazy<Menu>(() => new Menu());

        public static Menu Instance => instance.Value;

        public readonly AutomationViewModel Automation;
        public readonly RecordingFunction Navigator;
        public readonly RecordingFunction Progress;

        private Menu()
        {
            TestMenu.Start();
            Navigator = new RecordingFunction(new FunctionId("Cue Navigator List", AssignerRegularity.FunctionInput, 0, 0));
            Progress = new RecordingFunction(new FunctionId("Cue Navigator Progress", AssignerRegularity.VirtualRegularSecondAssigner, 0, 0));
            AutomationViewModel automation = null;
            TestMenu.OnUi(() =>
            {
                if (SystemSettingsViewer.TheSettingsViewer == null)
                    new SystemSettingsViewer();
                automation = new AutomationViewModel();
                automation.Load();
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(new ControlId("Navigator.CueListDisplay", AssignerRegularity.PerProTools, 1, 0),
                    AssignerControlLocation.Local, Navigator.Id, AssignerFunctionLocation.Local);
            });
            Automation = automation;
            Assert.True(TestMenu.Eventually(() => Navigator.Joined));
        }

        /// <summary>The navigator shows the cue list as the audio server sends it.</summary>
        public void Show(CueNavigatorValueEventArgs cueList) => TestMenu.OnUi(() => Navigator.SendToDisplays(cueList));

        public static CueNavigatorValueEventArgs CueList(int selected, params CueValueEventArgs[] cues) => new CueNavigatorValueEventArgs
        {
            CueList = cues.ToList(), SelectedCueId = selected, BypassInputActions = new bool[3], BypassOutputActions = new bool[9],
        };

        public static CueValueEventArgs Cue(int id, string name, double fade = 1) =>
            new CueValueEventArgs { UniqueId = id, CueNumber = id.ToString(), SceneName = name, CrossfadeTime = fade, GroupId = new CueGroupId(0) };

        /// <summary>What the menu has sent the navigator of a kind since the last Forget.</summary>
        public List<T> Sent<T>() => Navigator.Received.Skip(forgotten).OfType<T>().ToList();

        private int forgotten;

        public void Forget() => forgotten = Navigator.Received.Count;
    }

    public class CueListTests
    {
        // The automation menu's cue list as its groups join it: a cue the navigator lists is added to the cue list with
        // its fade time; the trigger time panel sets the selected cue's timecode trigger and arms it (input action 0 of
        // the cue, as the navigator sends them), and the cue shows the armed trigger the server then reports; the cue's
        // fade progress follows the navigator's.
        [Fact]
        public void ACueAddedIsTriggeredAndItsFadeTimed()
        {
            var menu = Menu.Instance;
            menu.Forget();
            var automation = menu.Automation;
            var cue = Menu.Cue(7, "Opening", 2.5);
            menu.Show(Menu.CueList(7, cue));
            Assert.True(TestMenu.Eventually(() => automation.CueList.CueList.Count == 1));
            var row = automation.CueList.CueList.Single();
            Assert.Equal(("Opening", "002.50", true), (row.SceneName, row.FadeTimeString, row.IsSelected));

            var trigger = automation.CueDetails.Trigger;
            TestMenu.OnUi(() =>
            {
                trigger.Minutes.Value = 1;
                trigger.Seconds.Value = 2;
                trigger.Frames.Value = 3;
                trigger.Apply();
            });
            Assert.True(TestMenu.Eventually(() => menu.Sent<InputActionCmdEventArgs>().Count == 1));
            var set = menu.Sent<InputActionCmdEventArgs>()[0];
            var time = Assert.IsType<TimecodeInputActionEventArgs>(Assert.IsType<InputActionCmdDataSet>(set.Data).InputAction);
            Assert.Equal((7, 0, false), (set.UniqueId, set.InputActionIndex, time.Armed));

            cue.TriggerTime = time;
            menu.Show(Menu.CueList(7, cue));
            Assert.True(TestMenu.Eventually(() => row.TriggerTimeString == "00:01:02:03"));
            TestMenu.OnUi(() => trigger.ToggleArm());
            Assert.True(TestMenu.Eventually(() => menu.Sent<InputActionCmdEventArgs>().Count == 2));
            Assert.True(Assert.IsType<InputActionCmdDataSetEnabled>(menu.Sent<InputActionCmdEventArgs>()[1].Data).Enabled);
            cue.TriggerTime = new TimecodeInputActionEventArgs(time.Timecode, true, false);
            menu.Show(Menu.CueList(7, cue));
            Assert.True(TestMenu.Eventually(() => row.TriggerArmed && trigger.Armed));

            TestMenu.OnUi(() => menu.Progress.SendToDisplays(new CueNavigatorCrossfadeTransitionProgressValueEventArgs(7, 0.4, 0.25)));
            Assert.True(TestMenu.Eventually(() => row.FadeProgress == 0.4));
            Assert.Equal(0.25, row.TransitionProgress);
        }

        // The cue list follows the navigator's order: a listed cue keeps its row wherever it moves, a new cue gets a row
        // at its place, and the rows of cues no longer listed go.
        [Fact]
        public void TheCueListFollowsTheNavigatorsOrder()
        {
            var menu = Menu.Instance;
            var list = menu.Automation.CueList.CueList;
            menu.Show(Menu.CueList(21, Menu.Cue(21, "A"), Menu.Cue(22, "B"), Menu.Cue(23, "C")));
            Assert.True(TestMenu.Eventually(() => string.Concat(list.Select(r => r.SceneName)) == "ABC"));
            var (a, c) = (list[0], list[2]);

            menu.Show(Menu.CueList(21, Menu.Cue(23, "C"), Menu.Cue(24, "D"), Menu.Cue(21, "A")));
            Assert.True(TestMenu.Eventually(() => string.Concat(list.Select(r => r.SceneName)) == "CDA"));
            Assert.Same(c, list[0]);
            Assert.Same(a, list[2]);
        }

        // The lock mode the navigator reports decides whether the selected cue is locked and can be edited (unlocked:
        // the cue's own lock; lock all: locked; edit all: editable), and in edit mode the lock button steps the mode
        // lock all -> edit all -> unlocked -> lock all.
        [Fact]
        public void TheLockModeLocksTheSelectedCueAndSteps()
        {
            var menu = Menu.Instance;
            var automation = menu.Automation;
            var cue = Menu.Cue(31, "Locked");
            cue.Locked = true;
            var expected = new[]
            {
                (CueLockMode.Unlocked, true, false, CueLockMode.LockAll),
                (CueLockMode.LockAll, true, false, CueLockMode.EditAll),
                (CueLockMode.EditAll, false, true, CueLockMode.Unlocked),
            };
            TestMenu.OnUi(() => { if (!automation.EditModeEnabled) automation.ToggleEditModeEnabled(); });
            foreach (var (mode, locked, editable, next) in expected)
            {
                var cueList = Menu.CueList(31, cue);
                cueList.LockMode = mode;
                menu.Show(cueList);
                Assert.True(TestMenu.Eventually(() => automation.LockMode == mode));
                Assert.Equal((locked, editable), (automation.SelectedCueIsLocked, automation.SelectedCueCanBeEdited));

                menu.Forget();
                TestMenu.OnUi(() => automation.CueList.ToggleLockMode());
                Assert.True(TestMenu.Eventually(() => menu.Sent<SetLockModeValueEventArgs>().Count == 1));
                Assert.Equal(next, menu.Sent<SetLockModeValueEventArgs>()[0].LockMode);
            }
        }

        // Bypasses: the input actions button bypasses the selected action when none is bypassed, all of them when some
        // are, and none when all are; a bypass the navigator reports is shown on its section and not sent back, while
        // the section's own toggle is.
        [Fact]
        public void BypassesStepAndAreNotSentBack()
        {
            var menu = Menu.Instance;
            var cueList = menu.Automation.CueList;
            TestMenu.OnUi(() => AutomationInputActionsListViewModel.Instance.SelectedActionIndex = 3);
            var steps = new[] { (new bool[3], 3, true), (new[] { true, false, false }, -1, true), (new[] { true, true, true }, -1, false) };
            foreach (var (bypassed, column, skip) in steps)
            {
                var list = Menu.CueList(41, Menu.Cue(41, "Bypassed"));
                list.BypassInputActions = bypassed;
                list.TransitionBypass = true;
                menu.Forget();
                menu.Show(list);
                Assert.True(TestMenu.Eventually(() => cueList.TransitionSection.IsBypassed && menu.Automation.BypassInputActions == bypassed));

                TestMenu.OnUi(() => cueList.ToggleBypassInputActions());
                Assert.True(TestMenu.Eventually(() => menu.Sent<SetSkipInputActionColumnEventArgs>().Count == 1));
                var sent = menu.Sent<SetSkipInputActionColumnEventArgs>()[0];
                Assert.Equal((column, skip), (sent.ColumnIndex, sent.Skip));
                Assert.Empty(menu.Sent<SetTransitionBypassValueEventArgs>());
            }

            TestMenu.OnUi(() => cueList.ToggleBypassTransition());
            Assert.True(TestMenu.Eventually(() => menu.Sent<SetTransitionBypassValueEventArgs>().Count == 1));
            Assert.False(menu.Sent<SetTransitionBypassValueEventArgs>()[0].TransitionBypass);
        }

        // The store/recall filter's update mode button steps single scene -> group scenes -> all scenes -> single scene;
        // the group light is lit blue for all scenes and, for group scenes, in the colour of the selected cue's group.
        [Fact]
        public void TheFilterModeStepsAndLightsTheGroup()
        {
            var menu = Menu.Instance;
            var automation = menu.Automation;
            var cue = Menu.Cue(51, "Grouped");
            cue.GroupId = new CueGroupId(3);
            menu.Show(Menu.CueList(51, cue));
            Assert.True(TestMenu.Eventually(() => automation.SelectedCue?.UniqueId == 51));

            var filter = automation.StoreRecallFilter;
            var seen = new List<(FilterUpdateMode, bool, LedColourType)>();
            for (var i = 0; i < 4; i++)
                TestMenu.OnUi(() =>
                {
                    automation.ToggleUpdateMode();
                    seen.Add((filter.FilterViewModel.FilterUpdateMode, filter.GroupValid, filter.GroupColour));
                });
            Assert.Equal(new[]
            {
                (FilterUpdateMode.SingleScene, false, LedColourType.Off),
                (FilterUpdateMode.GroupScenes, true, ColourConstants.EditGroupLedColours[3]),
                (FilterUpdateMode.AllScenes, true, LedColourType.Blue),
                (FilterUpdateMode.SingleScene, false, LedColourType.Off),
            }, seen);
        }

        // An input action's event link: the event module linked to the selected cue action is found in the event list;
        // applying another pick (here "None") unlinks it, and applying the module again links it to the cue's selected
        // action (0-based); a pick equal to the link has nothing to apply.
        [Fact]
        public void AnInputActionsEventModuleIsLinkedAndUnlinked()
        {
            var menu = Menu.Instance;
            var inputs = menu.Automation.CueDetails.Inputs;
            var events = new RecordingFunction(new FunctionId("EventManagerList", AssignerRegularity.Global, 0, 0));
            var links = new RecordingFunction(new FunctionId("EventManagerCueInputActions", AssignerRegularity.Global, 0, 0));
            TestMenu.OnUi(() =>
            {
                Join("AutomationDetailsActionsControls.EventListDisplay", events);
                Join("AutomationDetailsActionsControls.Input.ActionsListDisplay", links);
            });
            Assert.True(TestMenu.Eventually(() => events.Joined && links.Joined));

            var go = new EventValueEventArgs(4, 40, "Go lights", EventType.AutomationOutput, default(EventTriggerType), true, false, true, true, null, null, 0);
            go.Destinations.Add(new EventDestinationValueEventArgs(9, EventDestinationType.GpOutput,
                new GpiEventDestinationSettingsValueEventArgs(40, 41, true, false, GpiOutputAction.Pulse, true)));
            TestMenu.OnUi(() =>
            {
                events.SendToDisplays(new EventListValueEventArgs(new List<EventValueEventArgs> { go }));
                links.SendToDisplays(new EventCueActionListValueEventArgs(new List<EventCueActionValueEventArgs> { new EventCueActionValueEventArgs(4, 9, 61, 1) }));
                inputs.ActionsList.SelectedActionIndex = 2;
                inputs.ActionsList.SelectedCueId = 61;
                inputs.ActionsList.SelectedActionType = InputActionType.Event;
            });
            var action = inputs.EventAction;
            Assert.True(TestMenu.Eventually(() => action.LinkedEventModule?.EventModule?.UniqueId == 9));

            var picks = new[] { (-1, -1, 0), (4, 9, 61) };
            foreach (var (eventId, moduleId, cueId) in picks)
            {
                TestMenu.OnUi(() =>
                {
                    action.SetEventAndEventModuleUniqueId(eventId, moduleId);
                    inputs.ApplySettings();
                });
                Assert.True(TestMenu.Eventually(() => links.Received.OfType<EventCueActionValueEventArgs>().Any(l => l.CueUniqueId == cueId)));
                var sent = links.Received.OfType<EventCueActionValueEventArgs>().Last();
                Assert.Equal((4, 9, cueId, cueId == 0 ? 0 : 1), (sent.EventUniqueId, sent.EventModuleUniqueId, sent.CueUniqueId, sent.ActionIndex));
                TestMenu.OnUi(() => links.SendToDisplays(new EventCueActionListValueEventArgs(cueId == 0
                    ? new List<EventCueActionValueEventArgs>()
                    : new List<EventCueActionValueEventArgs> { new EventCueActionValueEventArgs(4, 9, 61, 1) })));
            }
            Assert.True(TestMenu.Eventually(() => action.LinkedEventModule != null && !action.CanBeApplied));
        }

        // A scene id edit bypass the navigator reports is shown on the scene id section and not sent back.
        [Fact]
        public void TheSceneIdBypassIsShownAndNotSentBack()
        {
            var menu = Menu.Instance;
            var list = Menu.CueList(71, Menu.Cue(71, "Scene"));
            list.SceneIdBypass = true;
            menu.Forget();
            menu.Show(list);
            Assert.True(TestMenu.Eventually(() => menu.Automation.CueList.SceneIdSection.IsBypassed));
            Assert.Empty(menu.Sent<SetSceneIdBypassValueEventArgs>());
        }

        // A link to a module its event no longer has: the linkable list is still built ("None" alone), and applying
        // "None" unlinks the stale link by its stored module id.
        [Fact]
        public void ALinkToARemovedModuleIsUnlinked()
        {
            var inputs = Menu.Instance.Automation.CueDetails.Inputs;
            var events = new RecordingFunction(new FunctionId("EventManagerList", AssignerRegularity.Global, 0, 1));
            var links = new RecordingFunction(new FunctionId("EventManagerCueInputActions", AssignerRegularity.Global, 0, 1));
            TestMenu.OnUi(() =>
            {
                Join("AutomationDetailsActionsControls.EventListDisplay", events);
                Join("AutomationDetailsActionsControls.Input.ActionsListDisplay", links);
            });
            Assert.True(TestMenu.Eventually(() => events.Joined && links.Joined));

            var lights = new EventValueEventArgs(5, 50, "Lights", EventType.AutomationOutput, default(EventTriggerType), true, false, true, true, null, null, 0);
            TestMenu.OnUi(() =>
            {
                events.SendToDisplays(new EventListValueEventArgs(new List<EventValueEventArgs> { lights }));
                links.SendToDisplays(new EventCueActionListValueEventArgs(new List<EventCueActionValueEventArgs> { new EventCueActionValueEventArgs(5, 99, 62, 1) }));
                inputs.ActionsList.SelectedActionIndex = 2;
                inputs.ActionsList.SelectedCueId = 62;
                inputs.ActionsList.SelectedActionType = InputActionType.Event;
            });
            var action = inputs.EventAction;
            Assert.True(TestMenu.Eventually(() => action.LinkedEventModule?.Event.UniqueId == 5));
            Assert.Equal(new[] { "None" }, action.LinkableEventModules.Select(m => m.EventName));

            TestMenu.OnUi(() =>
            {
                action.SetEventAndEventModuleUniqueId(-1, -1);
                inputs.ApplySettings();
            });
            Assert.True(TestMenu.Eventually(() => links.Received.OfType<EventCueActionValueEventArgs>().Any()));
            var sent = links.Received.OfType<EventCueActionValueEventArgs>().Single();
            Assert.Equal((5, 99, 0), (sent.EventUniqueId, sent.EventModuleUniqueId, sent.CueUniqueId));
        }

        private static void Join(string control, AssignerFunction function) =>
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(new ControlId(control, AssignerRegularity.Fast, 0, 0),
                AssignerControlLocation.Local, function.Id, AssignerFunctionLocation.Local);
    }
}
