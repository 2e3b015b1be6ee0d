using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using PRIRORA.AppManager.Functions;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SystemStartSequencerService;
using Xunit;

namespace AppManager.Tests
{
    using Client = PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClient;

    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    internal sealed class RecordingControl : EventAssignerControl
    {
        private readonly List<ValueEventArgs> m_displays = new List<ValueEventArgs>();

        public RecordingControl(string functionName) : base(functionName + "Control", AssignerRegularity.Local, 0, 0)
        {
            DisplayChanged += (s, e) => { lock (m_displays) m_displays.Add(e); };
            TestAssigner.Instance.AssignByName(this, functionName, AssignerRegularity.Local, 0, 0, AssignerFunctionLocation.Local);
            lock (m_displays) m_displays.Clear();
        }

        public ValueEventArgs[] Displays
        {
            get { lock (m_displays) return m_displays.ToArray(); }
        }
    }

    /// <summary>The start sequencer's side of its service: records what the app manager asks of it.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal sealed class TestSequencer : ISystemStartSequencer
    {
        private readonly List<string> m_calls = new List<string>();

        public ISystemStartSequencerCallback Callback { get; private set; }

        private void Record(string call)
        {
            lock (m_calls)
            {
                m_calls.Add(call);
                Callback = OperationContext.Current.GetCallbackChannel<ISystemStartSequencerCallback>();
            }
        }

        /// <summary>The calls that start with one of the prefixes, sorted, once there are as many as expected (the
        /// client sends each from its own task, so they may arrive in any order).</summary>
        public string[] Calls(int expected, params string[] prefixes)
        {
            for (int waited = 0; ; waited += 50)
            {
                string[] calls;
                lock (m_calls) calls = m_calls.Where(c => prefixes.Any(c.StartsWith)).OrderBy(c => c).ToArray();
                if (calls.Length >= expected || waited > 10000) return calls;
                Thread.Sleep(50);
            }
        }

        public void ModifyAppCommandLineArg(string callingAppId, string targetedAppId, string commandLineArg, CommandLineArgAction commandLineArgAction)
            => Record($"Modify {targetedAppId} {commandLineArg} {commandLineArgAction}");

        public void StartApp(string callingAppId, string appIdToStart, List<CommandLineArgAndActionPair> launchArgs)
            => Record($"Start {appIdToStart}" + string.Concat(launchArgs.Select(a => $" {a.Arg} {a.Action}")));

        public void ResetWindowAttributes(string callingAppId, string targetedAppId) => Record($"Reset {targetedAppId}");

        public void StopApp(string callingAppId, string appIdToStop) => Record($"Stop {appIdToStop}");

        public void Ping(string appId, bool is64BitProcess) { }
        public void PingGui(string appId) { }
        public void StartProgress(string appId, bool is64BitProcess, int percent) { }
        public void CloseProgress(string appId, bool is64BitProcess, int percent) { }
        public void FlagError(string appId, string ex) { }
        public void InformLocalInformationEndpoint(string appId, string localInformationEndpoint) { }
        public void RequestLocalEndpoints(string appId) { }
        public void InformStackDumping(string callingAppId, bool dumping) { }
        public void RequestGcDump(string appId) { }
        public void RequestCompleteStackDump() { }
        public void RequestExit(bool isRemote) { }
        public void RequestExitAndShutdown(bool isRemote) { }
        public void RequestRestart(string appIdToRestart, string reason) { }
        public void AddConnectedRemoteClient(string ipAddress, int slot) { }
        public void RemoveConnectedRemoteClient(string ipAddress) { }
        public void BringAppToFront(string callingAppId, string appIdToBringToFront) { }
    }

    /// <summary>
    /// The app manager's functions as BroadcastAppManager makes them, in an app domain whose settings point the start
    /// sequencer's client at <see cref="TestSequencer"/> on 127.0.0.1 (named pipes carry no duplex channel under Mono).
    /// </summary>
    public sealed class Rig : MarshalByRefObject
    {
        private readonly TestSequencer m_sequencer = new TestSequencer();

        public Rig()
        {
            GC.KeepAlive(TestAssigner.Instance);
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            var host = new ServiceHost(m_sequencer);
            host.AddServiceEndpoint(typeof(ISystemStartSequencer), SystemStartSequencerAddress.MakeBinding(), SystemStartSequencerAddress.EndpointAddress);
            host.Open();
        }

        public override object InitializeLifetimeService() => null;

        private static string Id(NetworkComponentType type) => NetworkComponentTypeHelper.GetSystemStartSequencerId(type);

        private static void WaitUntil(Func<bool> done)
        {
            for (int waited = 0; !done() && waited < 10000; waited += 50) Thread.Sleep(50);
        }

        private static LedStatus[] Leds(RecordingControl control) => control.Displays.Select(d => ((LedValueEventArgs)d).LedStatus).ToArray();

        public string[] RegisterThenSwitchLoadMinimisedOn()
        {
            string effects = Id(NetworkComponentType.EffectsMenu), setup = Id(NetworkComponentType.SetupMenu);
            var loadMinimised = new LoadMinimisedFunction("RegisterLoadMinimised", AssignerRegularity.Local, 0, 0, new[] { "LMin" });
            var restoreWindows = new AppManagerRestoreWindowsFunction("RegisterRestoreWindows", AssignerRegularity.Local, 0, 0, new[] { "RWin" });
            loadMinimised.RegisterByAppId(effects);
            loadMinimised.RegisterByAppId(setup);
            restoreWindows.RegisterByAppId(effects);
            var registered = m_sequencer.Calls(3, "Modify " + effects, "Modify " + setup);

            new RecordingControl("RegisterLoadMinimised").Send(SwitchValueEventArgs.Press);
            return registered.Concat(new[] { "then" }).Concat(m_sequencer.Calls(5, "Modify " + effects, "Modify " + setup).Except(registered)).ToArray();
        }

        public Tuple<string, LedStatus[], LedStatus[]> PressAndReleaseLaunch()
        {
            string overview = Id(NetworkComponentType.Overview);
            var loadMinimised = new LoadMinimisedFunction("LaunchLoadMinimised", AssignerRegularity.Local, 0, 0, new[] { "LMin" });
            new RecordingControl("LaunchLoadMinimised").Send(SwitchValueEventArgs.Press);
            new AppManagerButtonBuilder(overview, overview, loadMinimised);
            var launch = new RecordingControl(overview + "Launch");

            launch.Send(SwitchValueEventArgs.Press);
            string started = m_sequencer.Calls(1, "Start").Single();
            LedStatus[] pressed = Leds(launch);
            launch.Send(SwitchValueEventArgs.Release);
            return Tuple.Create(started, pressed, Leds(launch));
        }

        /// <summary>Reports each status and percent in turn, beside another app's; returns the states shown, then
        /// the loading shown.</summary>
        public Tuple<ProgressStatus[], double[]> Report(ProgressStatus[] statuses, int[] percents)
        {
            string channelView = Id(NetworkComponentType.ChannelView1);
            var loadMinimised = new LoadMinimisedFunction("ReportLoadMinimised", AssignerRegularity.Local, 0, 0, new[] { "LMin" });
            new AppManagerButtonBuilder(channelView, channelView, loadMinimised);
            loadMinimised.RegisterByAppId(channelView);
            m_sequencer.Calls(1, "Modify " + channelView);
            var state = new RecordingControl(channelView + "State");
            var loading = new RecordingControl(channelView + "Loading");
            // Handlers run in the order they were added: this one after the functions'.
            int handled = 0;
            Client.Instance.DetailedProgressReceived += (s, e) => Interlocked.Increment(ref handled);

            for (int i = 0; i < statuses.Length; i++)
            {
                m_sequencer.Callback.DetailedProgress(new DetailedProgressEventArgs(new Dictionary<string, Progress>
                {
                    { Id(NetworkComponentType.EffectsMenu), new Progress(ProgressStatus.Offline, 10) },
                    { channelView, new Progress(statuses[i], percents[i]) },
                }));
                WaitUntil(() => handled > i);
            }
            return Tuple.Create(state.Displays.Select(d => (ProgressStatus)((EnumValueEventArgs)d).EnumValueAsInt).ToArray(),
                                loading.Displays.Select(d => ((RealValueEventArgs)d).RealValue).ToArray());
        }

        public Tuple<string[], LedStatus[]> PressAndReleaseReset()
        {
            var reset = new AppManagerResetWindowsFunction("ResetWindows", new[] { "Reset" });
            reset.RegisterByAppId(Id(NetworkComponentType.AutomationMenu));
            reset.RegisterByAppId(Id(NetworkComponentType.SetupMenu));
            var control = new RecordingControl("ResetWindows");

            control.Send(SwitchValueEventArgs.Press);
            var calls = m_sequencer.Calls(2, "Reset");
            control.Send(SwitchValueEventArgs.Release);
            return Tuple.Create(calls, Leds(control));
        }

        public double[] ShowTotalStartProgress(int percent)
        {
            new AppAggregateLoadingFunction("AggregateLoading", new[] { "Aggregate Loading" });
            var bar = new RecordingControl("AggregateLoading");
            Client.SendStartProgressIfStartedBySss(percent);
            return bar.Displays.Select(d => ((RealValueEventArgs)d).RealValue).ToArray();
        }
    }

    public sealed class RunningRig
    {
        public readonly Rig Rig;

        public RunningRig()
        {
            string folder = Path.GetDirectoryName(typeof(Rig).Assembly.Location);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string config = Path.Combine(folder, "AppManager.Tests.rig.config");
            File.WriteAllText(config, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <appSettings>
    <add key=""SystemStartSequencer.Address"" value=""net.tcp://127.0.0.1:{port}/SSS"" />
    <add key=""NetworkDatabase.InterfaceAddress"" value=""127.0.0.1"" />
  </appSettings>
</configuration>");
            AppDomain domain = AppDomain.CreateDomain("AppManager", null, new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = config });
            Rig = (Rig)domain.CreateInstanceAndUnwrap(typeof(Rig).Assembly.FullName, typeof(Rig).FullName);
        }
    }

    public class AppManagerTests : IClassFixture<RunningRig>
    {
        private readonly Rig m_rig;

        public AppManagerTests(RunningRig rig)
        {
            m_rig = rig.Rig;
        }

        [Fact]
        public void ARegisteredAppGetsEachSwitchsStartArgumentAtOnceAndAgainWhenTheSwitchChanges()
        {
            Assert.Equal(new[]
            {
                "Modify TempestBroadcast.BroadcastEffectsMenu -minimised Remove", "Modify TempestBroadcast.BroadcastEffectsMenu -restoreWindow Add", "Modify TempestBroadcast.BroadcastSetupMenu -minimised Remove",
                "then", "Modify TempestBroadcast.BroadcastEffectsMenu -minimised Add", "Modify TempestBroadcast.BroadcastSetupMenu -minimised Add",
            }, m_rig.RegisterThenSwitchLoadMinimisedOn());
        }

        [Fact]
        public void ALaunchPressStartsTheAppWithTheWindowAndMinimisedArgumentsAndLightsWhileHeld()
        {
            var launched = m_rig.PressAndReleaseLaunch();

            Assert.Equal("Start TempestBroadcast.BroadcastOverviewScreen -restoreWindow Add -minimised Add", launched.Item1);
            Assert.Equal(new[] { LedStatus.On }, launched.Item2);
            Assert.Equal(new[] { LedStatus.On, LedStatus.Off }, launched.Item3);
        }

        [Fact]
        public void ReportsShowTheAppsLoadingEachTimeAndItsStateOnlyWhenItChangesUpToItsStop()
        {
            var shown = m_rig.Report(
                new[] { ProgressStatus.Starting, ProgressStatus.Starting, ProgressStatus.FullyStarted, ProgressStatus.Closing },
                new[] { 40, 60, 100, 0 });

            Assert.Equal(new[] { ProgressStatus.Starting, ProgressStatus.FullyStarted, ProgressStatus.Closing }, shown.Item1);
            Assert.Equal(new[] { 40.0, 60, 100, 0 }, shown.Item2);
        }

        [Fact]
        public void AResetPressAsksEveryRegisteredAppToResetItsWindowsAndFlashesUntilReleased()
        {
            var reset = m_rig.PressAndReleaseReset();

            Assert.Equal(new[] { "Reset TempestBroadcast.BroadcastAutomationMenu", "Reset TempestBroadcast.BroadcastSetupMenu" }, reset.Item1);
            Assert.Equal(new[] { LedStatus.Flash, LedStatus.Off }, reset.Item2);
        }

        [Fact]
        public void TheTotalStartProgressShowsOnTheAggregateBar()
        {
            Assert.Equal(new[] { 40.0 }, m_rig.ShowTotalStartProgress(40));
        }
    }
}
