using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.DawControl;
using PRIRORA.DawControl.Assigner;
using PRIRORA.DawControl.Assigner.DawAssignerFunctions;
using PRIRORA.MidiUtilsLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace DawControl.Assigner.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }
        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>
    /// The platform side of the DAW control manager: each configured port is a MIDI handler on a
    /// port that records what it sends. Ports 4 and 5 are one DAW (4 its master).
    /// </summary>
    internal sealed class TestDawControlManager : DawControlManager
    {
        internal sealed class Port : IMidiPort
        {
            public readonly List<string> Sent = new List<string>();
            public int Index => 0;
            public void TxMsg(byte[] data, int msDelayAfterSend = 0) => Sent.Add(BitConverter.ToString(data));
        }

        public readonly Dictionary<int, Port> Ports = new Dictionary<int, Port>();
        public readonly Dictionary<int, MidiHandler> Midi = new Dictionary<int, MidiHandler>();
        public readonly List<string> Calls = new List<string>();

        public static readonly TestDawControlManager Instance = new TestDawControlManager();

        public override bool GetIsMasterPort(int portNum) => portNum != 5;

        public override IReadOnlyList<int> GetAllPortsOnSameDawAsPort(int portNum) =>
            portNum == 4 || portNum == 5 ? new[] { 4, 5 } : new[] { portNum };

        protected override bool TryResetPort(int portNum, MidiPortMode mode)
        {
            Calls.Add($"reset {portNum} {mode}");
            return true;
        }

        protected override bool TryConfigurePort(int portNum, MidiPortMode newMode, IMidiInterface midiInterface)
        {
            Calls.Add($"configure {portNum} {newMode}");
            if (!Ports.ContainsKey(portNum))
                Ports[portNum] = new Port();
            Midi[portNum] = new MidiHandler(Ports[portNum]);
            Midi[portNum].InstallMidiInterface(midiInterface);
            return true;
        }
    }

    internal sealed class RecordingControl : EventAssignerControl
    {
        public readonly List<ValueEventArgs> Displays = new List<ValueEventArgs>();

        public RecordingControl(string name) : base(name, AssignerRegularity.Global, 0, 0)
        {
            DisplayChanged += (s, e) => Displays.Add(e);
        }

        public string Led => ((LedValueEventArgs)Displays.Last()).LedStatus == LedStatus.On ? "On" : "Off";
    }

    public class DawControlAssignerTests
    {
        static TestDawControlManager Manager => TestDawControlManager.Instance;

        static DawControlAssignerTests()
        {
            GC.KeepAlive(TestAssigner.Instance);
            GC.KeepAlive(TestDawControlManager.Instance);
        }

        /// <summary>The console's channel strip regular of a DAW port's channel.</summary>
        static FunctionId Strip(string name, int port, int channel) =>
            new FunctionId(name, AssignerRegularity.JogDawControlMidiPorts,
                DawPortChanMapping.GetRegular(AssignerRegularity.JogDawControlMidiPorts, port, channel));

        static RecordingControl Control(AssignableFunction function)
        {
            var control = new RecordingControl(function.Id.ToString() + "Control");
            TestAssigner.Instance.AssignById(control, function.Id, AssignerFunctionLocation.Local);
            return control;
        }

        static void Hui(int port) => Manager.SetPortDawType(port, DawType.HUI, useHandshaking: false);

        static byte[] Bytes(params int[] values) => Array.ConvertAll(values, v => (byte)v);

        [Fact]
        public void ConsoleFaderMoveReachesTheDawAsItsHuiFaderMessage()
        {
            Hui(2);
            var fader = new FaderDawAssignerFunction(Strip("Fader", 2, 3), new[] { "Fader" }, DawControlMessage.Fader);
            var control = Control(fader);

            control.Send(new RealValueEventArgs(0.0));

            // 0 dB is HUI position 766: MSB 0x5F on controller 0x03, LSB 0x60 on 0x23 (strip 3).
            Assert.Equal(new[] { "B0-03-5F-B0-23-60" }, Manager.Ports[2].Sent);
        }

        [Fact]
        public void SwitchPressGoesToTheDawAndItsLedFollowsTheDawTallyNotThePress()
        {
            Hui(3);
            var solo = new SwitchLedDawAssignerFunction(Strip("Solo", 3, 3), new[] { "Solo" }, DawControlMessage.Solo);
            var control = Control(solo);
            control.Displays.Clear();

            control.Send(SwitchValueEventArgs.Press);
            Assert.Empty(control.Displays);

            Manager.Midi[3].RxSingleMessage(Bytes(0xB0, 0x0C, 0x03)); // zone 3 (strip 3)
            Manager.Midi[3].RxSingleMessage(Bytes(0xB0, 0x2C, 0x43)); // port 3 (solo) on
            // Zone 3 (strip 3) selected, then port 3 (solo) pressed.
            Assert.Equal(new[] { "B0-0F-03-B0-2F-43" }, Manager.Ports[3].Sent);
            Assert.Equal("On", control.Led);
        }

        [Fact]
        public void PortChannelMappingRoundTripsAndFallsBackToPortOneOutOfRange()
        {
            Assert.Equal(3, DawPortChanMapping.GetPortNum(AssignerRegularity.JogDawControlMidiPorts, 19));
            Assert.Equal(3, DawPortChanMapping.GetPortChannel(AssignerRegularity.JogDawControlMidiPorts, 19));
            Assert.Equal(19, DawPortChanMapping.GetRegular(AssignerRegularity.JogDawControlMidiPorts, 3, 3));
            Assert.Equal(6, DawPortChanMapping.GetPortNum(AssignerRegularity.DawControlMidiPort1, 6));
            Assert.Equal(1, DawPortChanMapping.GetPortNum(AssignerRegularity.JogDawControlMidiPorts, 64));
        }

        [Fact]
        public void SlowEncoderTicksAreCarriedUntilTheyMakeAWholeVPotStep()
        {
            Hui(6);
            var pan = new EncoderDawAssignerFunction(Strip("Pan", 6, 1), new[] { "Pan" }, DawControlMessage.ChVPot);
            var control = Control(pan);

            for (int tick = 0; tick < 9; tick++)
                control.Send(new DeltaValueEventArgs(1, 960));
            Assert.Empty(Manager.Ports[6].Sent);

            control.Send(new DeltaValueEventArgs(1, 960));
            Assert.Single(Manager.Ports[6].Sent);

            // A quarter turn in 24 ticks is 100, 25 V-Pot steps, though no single tick makes 5.
            Manager.Ports[6].Sent.Clear();
            for (int tick = 0; tick < 24; tick++)
                control.Send(new DeltaValueEventArgs(1, 96));
            int steps = Manager.Ports[6].Sent.Sum(m => Convert.ToInt32(m.Split('-')[2], 16) & 0x3F);
            Assert.Equal(25, steps);
        }

        [Fact]
        public void PortTypeIsSetOnceAndNoDawResetsThePortAndDropsItsMessages()
        {
            Hui(7);
            Hui(7);
            Assert.Single(Manager.Calls, c => c == "configure 7 Daw");
            var control = Control(new FaderDawAssignerFunction(Strip("Fader", 7, 0), new[] { "Fader" }, DawControlMessage.Fader));

            Manager.SetPortDawType(7, DawType.NoDaw);
            control.Send(new RealValueEventArgs(0.0));

            Assert.Contains("reset 7 Daw", Manager.Calls);
            Assert.Empty(Manager.Ports[7].Sent);
        }

        [Fact]
        public void MasterOnlyMessagesGoToTheDawsFirstPortAndAllPortMessagesToEachOfItsPorts()
        {
            Hui(4);
            Hui(5);
            var play = Control(new SwitchLedDawAssignerFunction(new FunctionId("Play", AssignerRegularity.DawControlMidiPort1, 5),
                new[] { "Play" }, DawControlMessage.TcPlay, outgoingMessagePortBehaviour: OutgoingMessagePortBehaviour.MasterOnlyPort));
            var stop = Control(new SwitchLedDawAssignerFunction(new FunctionId("Stop", AssignerRegularity.DawControlMidiPort1, 5),
                new[] { "Stop" }, DawControlMessage.TcStop, outgoingMessagePortBehaviour: OutgoingMessagePortBehaviour.AllPortsOnSameDaw));

            play.Send(SwitchValueEventArgs.Press);
            Assert.Single(Manager.Ports[4].Sent);
            Assert.Empty(Manager.Ports[5].Sent);

            stop.Send(SwitchValueEventArgs.Press);
            Assert.Equal(2, Manager.Ports[4].Sent.Count);
            Assert.Single(Manager.Ports[5].Sent);
        }

        [Fact]
        public void PressingOneSwitchOfAnIntercancelSetReleasesTheHeldOne()
        {
            Hui(8);
            var set = new MomentarySwitchLedDawAssignerFunctionIntercancelSet();
            var a = Control(new IntercancellingSwitchLedDawAssignerFunction(Strip("DynA", 8, 0), new[] { "A" }, DawControlMessage.Solo, set, lightWhilstPressed: true));
            var b = Control(new IntercancellingSwitchLedDawAssignerFunction(Strip("DynB", 8, 1), new[] { "B" }, DawControlMessage.Solo, set, lightWhilstPressed: true));

            a.Send(SwitchValueEventArgs.Press);
            b.Send(SwitchValueEventArgs.Press);

            Assert.Equal("Off", a.Led);
            Assert.Equal("On", b.Led);
            // Strip 0 press, strip 0 release, then strip 1 press.
            Assert.Equal(new[] { "B0-0F-00-B0-2F-43", "B0-0F-00-B0-2F-03", "B0-0F-01-B0-2F-43" }, Manager.Ports[8].Sent);
        }

        [Fact]
        public void EachMessageOfAMultiLabelWritesItsOwnPartOfTheText()
        {
            var control = Control(new MultiLabelDawAssignerFunction(new FunctionId("Labels", AssignerRegularity.DawControlMidiPort1, 1),
                new[] { "Labels" }, new[] { DawControlMessage.CsLabel1, DawControlMessage.CsLabel2 }, 4));
            IDawActionHandler daw = Manager.GetDawActionHandler(1);

            daw.ExecuteAction(DawControlMessage.CsLabel2, 0, new StringDawControlValue("Pan"), IncomingMessagePortBehaviour.StraightThrough);
            daw.ExecuteAction(DawControlMessage.CsLabel1, 0, new StringDawControlValue("Vol"), IncomingMessagePortBehaviour.StraightThrough);

            var shown = control.Displays.Skip(control.Displays.Count - 2).Select(d => ((TextValueEventArgs)d).TxtValue);
            Assert.Equal(new[] { "    Pan ", "Vol Pan " }, shown);
        }
    }
}
