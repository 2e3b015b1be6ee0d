using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.AudioServer.AudioUtils;
using PRIRORA.AudioServer.CueAutomation;
using PRIRORA.AudioServer.EventManagement;
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.ProjectLib;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.StatusBarLib;
using Xunit;

namespace AudioServer.Tests
{
    /// <summary>A client's control on one of the server's functions: it sends to it and keeps what it shows.</summary>
    internal sealed class ClientControl : EventAssignerControl
    {
        private static int s_count;
        private readonly List<ValueEventArgs> m_shown = new List<ValueEventArgs>();
        private readonly List<MsgEventArgs> m_messages = new List<MsgEventArgs>();

        public ClientControl(string function, AssignerRegularity regularity, int regular = 0, int index = 0)
            : base("CueTest.Control" + Interlocked.Increment(ref s_count))
        {
            DisplayChanged += (sender, e) => { lock (m_shown) m_shown.Add(e); };
            DspTestAssigner.Ensure().AssignById(this, new FunctionId(function, regularity, regular, index), AssignerFunctionLocation.Local);
        }

        public List<T> Shown<T>() { lock (m_shown) return m_shown.OfType<T>().ToList(); }

        public T Last<T>() where T : class => Shown<T>().LastOrDefault();

        public List<MsgEventArgs> Messages { get { lock (m_messages) return m_messages.ToList(); } }

        public override void DisplayMessage(MsgEventArgs m) { lock (m_messages) m_messages.Add(m); }

        public void Press() { Send(SwitchValueEventArgs.Press); Send(SwitchValueEventArgs.Release); }
    }

    /// <summary>A path's function: keeps what it is sent.</summary>
    internal sealed class PathFunction : AssignerFunction
    {
        private readonly List<ValueEventArgs> m_received = new List<ValueEventArgs>();

        public PathFunction(FunctionId id) : base(id, DisplayAs.Text) { }

        public List<ValueEventArgs> Received { get { lock (m_received) return m_received.ToList(); } }

        protected override void Input(ValueEventArgs e) { lock (m_received) m_received.Add(e); }

        public void Show(ValueEventArgs e) => SendToDisplays(e);
    }

    /// <summary>
    /// The audio server as its "Automation" and "Event Management" steps leave it: the project client (as
    /// Project.InitClient makes it, which Mono cannot run), the path numbering, the cue manager with its GPIO
    /// collection and running thread, the event manager's helper functions and the status listeners.
    /// </summary>
    internal static class CueServer
    {
        private static readonly Lazy<CueManager> s_manager = new Lazy<CueManager>(Start);
        private static readonly Dictionary<AssignerRegularity, PathFunction> s_numbering = new Dictionary<AssignerRegularity, PathFunction>();

        public static CueManager Manager => s_manager.Value;

        private static CueManager Start()
        {
            DspTestAssigner.Ensure();
            // The console configuration's numbering functions, which the path numbering's controls join as it is made.
            foreach (var regularity in new[] { AssignerRegularity.NonDryStem, AssignerRegularity.NonDryInputChannel })
                s_numbering[regularity] = new PathFunction(new FunctionId(regularity + "PathDisplayNumMap", AssignerRegularity.CommonAcrossAllPanels, 0, 0));
            new PathNumMapViewer();
            var client = new Client(ComponentType.AudioServer, "Group1", 1, 42);
            client.SetAllowedLoadOrderedProjectItemNames(new[] { "Cue List" });
            typeof(PRIRORA.ProjectLib.Project).GetProperty("Client").SetValue(PRIRORA.ProjectLib.Project.Instance, client);
            CueManager manager = CueManager.Instance;
            new CueManager.CueGpioCollection().Init(manager);
            client.CurrentClientState = ClientState.Ready;
            manager.StartThreads();
            new EventManagerHelperAssignerFunctions();
            StatusBarMessageListener.Instance.Init();
            return manager;
        }

        /// <summary>The path numbering shows the given regulars of a regularity, as the console configuration sends it.</summary>
        public static void Number(AssignerRegularity regularity, params int[] shownRegulars)
        {
            var map = Enumerable.Range(0, shownRegulars.Max() + 1).Select(regular => shownRegulars.Contains(regular) ? regular + 1 : -1).ToList();
            s_numbering[regularity].Show(new PathDisplayNumMapValueEventArgs(map));
        }

        public static bool Eventually(Func<bool> condition, double seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
                Thread.Sleep(10);
            return condition();
        }
    }

    [Collection("Cue server")]
    public class CueAutomationTests
    {
        private const AssignerRegularity Navigator = AssignerRegularity.Fixed;

        // The automation menu's functions: New adds a cue after the selected one and selects it; its fade time is
        // set on the selected cue's crossfade filter; Fire makes it the current cue, and its fade runs from 0 to 1
        // over that time on the navigator's progress.
        [Fact]
        public void ACueAddedFiresAndFadesOverItsFadeTime()
        {
            Assert.NotNull(CueServer.Manager);
            var display = new ClientControl("Cue Navigator Display", Navigator);
            var progress = new ClientControl("Cue Navigator Progress", AssignerRegularity.VirtualRegularSecondAssigner);
            var crossfade = new ClientControl("Selected Cue Crossfade Filter", Navigator);

            new ClientControl("Cue Navigator New", Navigator).Press();
            Assert.True(CueServer.Eventually(() => display.Last<CueNavigatorValueEventArgs>()?.CueList.Count > 0));
            CueNavigatorValueEventArgs list = display.Last<CueNavigatorValueEventArgs>();
            CueValueEventArgs cue = list.CueList.Single(c => c.UniqueId == list.SelectedCueId);

            crossfade.Send(new SetCrossfadeFilterValueEventArgs(new FilterUpdateItem(1, AssignerRegularity.InputChannel, AutoSection.chanFader),
                new CrossfadeSettings { StartTime = 0.1, Duration = 0.3 }, FilterUpdateMode.SingleScene));
            Assert.True(CueServer.Eventually(() => display.Last<CueNavigatorValueEventArgs>().CueList.Single(c => c.UniqueId == cue.UniqueId).CrossfadeTime == 0.4));

            var clock = Stopwatch.StartNew();
            new ClientControl("Cue Navigator Fire", Navigator).Press();
            Assert.True(CueServer.Eventually(() => progress.Last<CueNavigatorCrossfadeTransitionProgressValueEventArgs>()?.CrossfadeProgress == 1));
            double faded = clock.Elapsed.TotalSeconds;

            Assert.Equal(cue.UniqueId, display.Last<CueNavigatorValueEventArgs>().CurrentCueId);
            List<double> steps = progress.Shown<CueNavigatorCrossfadeTransitionProgressValueEventArgs>()
                .Where(p => p.UniqueId == cue.UniqueId).Select(p => p.CrossfadeProgress).ToList();
            Assert.Contains(steps, step => step > 0 && step < 1);
            Assert.Equal(steps.OrderBy(step => step), steps);
            Assert.InRange(faded, 0.35, 5);
        }

        // A fired cue fires its armed output actions (which the event manager reaches through the cue manager) and,
        // once its auto transition has run, fires the next cue that is not skipped.
        [Fact]
        public void AFiredCueFiresItsOutputActionsAndItsAutoTransitionSkipsSkippedCues()
        {
            Assert.NotNull(CueServer.Manager);
            var display = new ClientControl("Cue Navigator Display", Navigator);
            var newCue = new ClientControl("Cue Navigator New", Navigator);
            var made = new List<int>();
            for (int i = 0; i < 3; i++)
            {
                int before = display.Shown<CueNavigatorValueEventArgs>().Count;
                newCue.Press();
                Assert.True(CueServer.Eventually(() => display.Shown<CueNavigatorValueEventArgs>().Count > before));
                made.Add(display.Last<CueNavigatorValueEventArgs>().SelectedCueId);
            }
            int first = made[0], skipped = made[1], last = made[2];
            display.Send(new SetCueSkipValueEventArgs(skipped, true));
            display.Send(new OutputActionCmdEventArgs(first, 0, new PRIRORA.NetworkTypes.OutputActionLib.OutputActionCmdDataSet(
                new PRIRORA.NetworkTypes.OutputActionLib.EventOutputActionEventArgs(new PRIRORA.NetworkTypes.EventLib.EventInfo(7), true, false))));
            display.Send(new SetCueTransitionTimeValueEventArgs(first, new PRIRORA.NetworkTypes.TimecodeLib.Timecode(
                new PRIRORA.NetworkTypes.TimecodeLib.CFrameRate(25), 0, 0, 0, 5)));

            display.Send(new FireCueValueEventArgs(first));

            Assert.True(CueServer.Eventually(() => CueServer.Manager.FindOutputAction(first, 0)?.HasFired == true));
            Assert.True(CueServer.Eventually(() => display.Last<CueNavigatorValueEventArgs>().CurrentCueId == last));
            Assert.DoesNotContain(display.Shown<CueNavigatorValueEventArgs>(), list => list.CurrentCueId == skipped);
        }

        // The GPIO collection: the states of the GPI ports the cues' GPIO input actions listen on show on "All Ports
        // GPI States" as a routed GPI source drives them.
        [Fact]
        public void TheGpiPortsOfTheCuesShowTheirStates()
        {
            Assert.NotNull(CueServer.Manager);
            var states = new ClientControl("All Ports GPI States", AssignerRegularity.Regular);
            var port = new GpiSignalDest(1, 12);
            var source = new GpiSignalSource(1, 12);
            port.SourceSummer.AddSource(new RoutableLeg<IGpiSource>(source, 0), 0);

            source.GenerateOutput(new GpoCollection(new Gpo(1, Gpo.State.On)));

            Assert.True(CueServer.Eventually(() => states.Last<GpoStatesListValueEventArgs>()?.GpoStates
                .Any(s => s.GpioPortUid == port.Uid && s.GpioCollection.GpioList.First().Status == Gpio.State.Set) == true));
        }
    }

    [Collection("Cue server")]
    public class EventManagementHelperTests
    {
        // A path the path numbering shows is in use; when the numbering stops showing it, it is no longer, and its
        // listeners are told.
        [Fact]
        public void APathIsInUseWhileThePathNumberingShowsIt()
        {
            Assert.NotNull(CueServer.Manager);
            var access = new EventManagerPathAccess();
            CueServer.Number(AssignerRegularity.NonDryStem, 2, 3);
            var path = access.GetPath(AssignerRegularity.NonDryStem, 3);
            Assert.True(CueServer.Eventually(() => path.InUse));
            int changes = 0;
            path.InUseChanged += (sender, e) => changes++;

            CueServer.Number(AssignerRegularity.NonDryStem, 2);

            Assert.True(CueServer.Eventually(() => !path.InUse));
            Assert.Equal(1, changes);
        }

        // A strip's path event switch passes its presses to the path event control the event manager's path control
        // source takes, for each path the numbering shows.
        [Fact]
        public void APathEventSwitchReachesThePathsEventControl()
        {
            Assert.NotNull(CueServer.Manager);
            CueServer.Number(AssignerRegularity.NonDryInputChannel, 4);
            var assigner = (IAssignerInternals)DspTestAssigner.Ensure();
            Assert.True(CueServer.Eventually(() => assigner.FindFunctionLocally(new FunctionId("PathEvent", AssignerRegularity.NonDryInputChannel, 4, 2)) != null));
            var trigger = new PathFunction(new FunctionId("CueTest.EventTrigger", AssignerRegularity.Global, 0, 0));
            DspTestAssigner.Ensure().AssignById(new ControlId("PathEventFunctionControl", AssignerRegularity.NonDryInputChannel, 4, 2),
                AssignerControlLocation.Local, trigger);

            var pathEvent = new ClientControl("PathEvent", AssignerRegularity.NonDryInputChannel, 4, 2);
            pathEvent.Send(SwitchValueEventArgs.Press);
            Assert.True(CueServer.Eventually(() => trigger.Received.Count > 0));
            Assert.IsType<SwitchValueEventArgs>(trigger.Received[0]);
        }

        // An error message a surface shows pulses the status listener's output; other messages leave it off.
        [Fact]
        public void AnErrorStatusMessagePulsesTheListenersOutput()
        {
            Assert.NotNull(CueServer.Manager);
            var output = new ClientControl("StatusBarListenerOutput", AssignerRegularity.Global);
            var surface = new ClientControl("StatusBarListener", AssignerRegularity.PerSecond);

            surface.Send(new MsgValueEventArgs(new StatusMsgEventArgs("Saved")));
            surface.Send(new MsgValueEventArgs(new ErrorMsgEventArgs("Disk full")));

            Assert.True(CueServer.Eventually(() => output.Shown<LedValueEventArgs>().Count(l => l.LedStatus == LedStatus.On) == 1));
            Assert.Equal(LedStatus.Off, output.Last<LedValueEventArgs>().LedStatus);
        }

        // A backup's progress shows on the status bar as what it is doing and how far it is.
        [Fact]
        public void ADataTransfersProgressShowsOnTheStatusBar()
        {
            DspTestAssigner.Ensure();
            StatusBar.Instance.Initialise("CueTest.StatusBar", AssignerRegularity.Global, 0);
            var statusBar = new ClientControl("CueTest.StatusBar", AssignerRegularity.Global);
            var reporter = new DataTransferProgressReporter();

            reporter.ReportProgress(reporter.ObtainProgressReporter("Beginning backup"), 0.7f, "Copying logs");

            Assert.True(CueServer.Eventually(() => statusBar.Messages.Any(m => m.Message == "Beginning backup: Copying logs (70%)")));
        }
    }
}
