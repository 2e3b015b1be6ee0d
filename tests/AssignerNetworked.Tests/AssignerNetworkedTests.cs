using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerService;
using PRIRORA.CmdInterp;
using PRIRORA.DraneNo;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using Xunit;

namespace PRIRORA.AssignerNetworked.Tests
{
    /// <summary>A function of this assigner that displays what it is given.</summary>
    public class EchoFunction : AssignerFunction
    {
        public EchoFunction(string name) : base(name, AssignerRegularity.Global, 0, 0) { }

        protected override void Input(ValueEventArgs e) => SendToDisplays(e);
    }

    /// <summary>A control of this assigner that records the values it is shown.</summary>
    public class RecordingControl : EventAssignerControl
    {
        public readonly BlockingCollection<double> Displays = new BlockingCollection<double>();

        public RecordingControl(string name) : base(name)
        {
            DisplayChanged += (sender, e) => Displays.Add(((RealValueEventArgs)e).RealValue);
        }
    }

    /// <summary>
    /// The networked assigner of the tests (a process holds one), a client of three servers. Mono has
    /// no duplex named pipes, and a client prefers the pipe of a service on its own machine, so no
    /// client connects here: the tests hand the assigner what its client and service would.
    /// </summary>
    public class TestAssigner : ConnectedAssigner
    {
        public static readonly TestAssigner Instance = new TestAssigner();

        private TestAssigner() : base(ServerLocation.Local, ComponentType.Main, new HostNetworkInfo(), 100, 100, null, false, false, false,
            new[]
            {
                new ClientCreationInfo { ServerLocation = ServerLocation.Remote, ServerNetworkComponentType = NetworkComponentType.AudioServer },
                new ClientCreationInfo { ServerLocation = ServerLocation.Private, ServerNetworkComponentType = NetworkComponentType.AudioServer },
                new ClientCreationInfo { ServerLocation = ServerLocation.Network, ServerNetworkComponentType = NetworkComponentType.AudioServer },
            })
        {
        }
    }

    public class ConnectedAssignerTests
    {
        private static readonly TimeSpan s_wait = TimeSpan.FromSeconds(10);
        private readonly TestAssigner assigner = TestAssigner.Instance;
        private ISupportsAssignerClient Client => assigner;

        private static void WaitFor(Func<bool> condition)
        {
            var start = Environment.TickCount;
            while (!condition())
            {
                Assert.True(Environment.TickCount - start < s_wait.TotalMilliseconds, "timed out");
                Thread.Sleep(20);
            }
        }

        private void Return(ServerLocation server, params AssignerBatchElem[] elems) =>
            Client.HandleBatchDisplay(1, server, new AssignerBatchSend(new List<AssignerBatchElem>(elems)));

        private static ReturnProxyDisplayBatchElem Display(int functionHandle, double value) =>
            new ReturnProxyDisplayBatchElem(functionHandle, new RealValueEventArgs(value));

        private static ReturnProxyPrepareAndControlInfoBatchElem Prepare(int functionHandle, int controlHandle) =>
            new ReturnProxyPrepareAndControlInfoBatchElem(functionHandle, controlHandle, new PrepareEventArgs());

        [Fact]
        public void ReturnsFromAServerReachTheControlsOfItsProxyFunctionOnly()
        {
            var fader = new RecordingControl("Fader");
            assigner.AssignById(fader, new FunctionId("Gain"), AssignerFunctionLocation.Remote);
            Assert.True(fader.FunctionAssigned);

            // A display before the prepare data is held back; the same handle of another server is not ours.
            Return(ServerLocation.Remote, Display(1, 0.1));
            Return(ServerLocation.Remote, Prepare(1, 101), Display(1, 0.7));
            Return(ServerLocation.Private, Display(1, 0.2));
            Assert.True(fader.Displays.TryTake(out var shown, s_wait));
            Assert.Equal(0.7, shown);
            Assert.False(fader.Displays.TryTake(out _, 200));

            // A function at a location no client serves is not found.
            var dial = new RecordingControl("Dial");
            assigner.AssignById(dial, new FunctionId("Gain"), AssignerFunctionLocation.Cue);
            Assert.False(dial.FunctionAssigned);
        }

        [Fact]
        public void AFunctionThisProcessBuildsIsFoundHereWhateverLocationNamesIt()
        {
            var query = new EchoFunction("Query");
            var key = new RecordingControl("QueryKey");
            assigner.AssignById(key, new FunctionId("Query"), AssignerFunctionLocation.Server);
            Assert.True(key.FunctionAssigned);
            Assert.Equal(1, query.NumControls);
        }

        [Fact]
        public void ExpiryFromTheServerDropsAProxyFunctionLeftWithoutControls()
        {
            var knob = new RecordingControl("Knob");
            assigner.AssignById(knob, new FunctionId("Trim"), AssignerFunctionLocation.Network);
            Return(ServerLocation.Network, Prepare(1, 101));
            assigner.Assign(knob, assigner.NoFunction);
            Return(ServerLocation.Network, new ReturnExpiredFunctionHandleBatchElem(1, 101));

            // Once the expiry is handled (on its own queue), assigning again makes a new proxy function
            // under a new handle.
            Thread.Sleep(500);
            assigner.AssignById(knob, new FunctionId("Trim"), AssignerFunctionLocation.Network);
            Return(ServerLocation.Network, Prepare(2, 102), Display(2, 0.4));
            Assert.True(knob.Displays.TryTake(out var shown, s_wait));
            Assert.Equal(0.4, shown);
            Return(ServerLocation.Network, Display(1, 0.9));
            Assert.False(knob.Displays.TryTake(out _, 200));
        }

        [Fact]
        public void ASubscribersInputReachesTheFunctionThroughItsProxyControl()
        {
            var level = new EchoFunction("Level");
            ISupportsAssignerService subscribers = new AssignerSubscriberManager(assigner, new CmdLevel("T", "Tests"));
            var client = new EndpointConnectionData(ComponentType.OnAir, "desk") { InstanceId = 7, Index = 1, ConnectivityMode = "Internal" };
            subscribers.AddSubscriberInstance(new AssignerServiceSubscriberInfo(null, new ClientConnectionData(client), ServerLocation.Remote, assigner.Service));

            var controlHandle = subscribers.CreateProxyControl(7, 5, new FunctionId("Level"));
            Assert.True(controlHandle >= 101);
            Assert.Equal(1, level.NumControls);
            Assert.Equal(-1, subscribers.CreateProxyControl(8, 5, new FunctionId("Level")));

            subscribers.HandleBatchInput(7, new AssignerBatchSend(new List<AssignerBatchElem>
            {
                new SendProxyInputBatchElem { ControlHandle = controlHandle, Value = new RealValueEventArgs(0.3) },
            }));
            WaitFor(() => (level.LastDisplayedValue as RealValueEventArgs)?.RealValue == 0.3);

            subscribers.HandleBatchInput(7, new AssignerBatchSend(new List<AssignerBatchElem>
            {
                new EpireProxyControlBatchElem(controlHandle, 5, new FunctionId("Level")),
            }));
            WaitFor(() => level.NumControls == 0);
        }
    }
}
