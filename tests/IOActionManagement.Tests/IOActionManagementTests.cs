using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.GpiIO;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.EventLib;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.TalbeVik.InputActionLib;
using PRIRORA.TalbeVik.TimecodeLib;
using PRIRORA.UtilsLib;
using Xunit;

namespace PRIRORA.IOActionManagement.Tests
{
    /// <summary>A timecode reader: the test hands it each timecode instead of a sync card.</summary>
    internal sealed class TestTimecodePort : ITimecodePort
    {
        public int TimecodePortUid => 900;
        public string TimecodePortName => "test reader";
        public CFrameRate CurrentFrameRate => CFrameRate.DefaultFrameRate;
        public bool LastTimecodeWasMmcLocate => false;
        public bool TrySetFrameRate(CFrameRate frameRate) => false;
        public event EventHandler<TimecodeInputEventArgs> NewTimecodeValueArrived;
        public event EventHandler<TimecodeValueEventArgs> NewTimecodeValueWithFrameRateArrived { add { } remove { } }
        public event EventHandler<CFrameRate> FrameRateChanged { add { } remove { } }
        public event EventHandler<TimecodeSourceValueEventArgs> TimecodeSourceChanged { add { } remove { } }
        public event EventHandler<BoolValueEventArgs> LastTimecodeWasMmcLocateChanged { add { } remove { } }
        public eFrameRate FrameRatesAvailableInCurrentSource() => default(eFrameRate);
        public TimecodeSourceNames ValidSources => default(TimecodeSourceNames);
        public TimecodeSourceNames CurrentSource { get; set; }

        public void Read(int seconds, int frames) =>
            NewTimecodeValueArrived?.Invoke(this, new TimecodeInputEventArgs(Tc(seconds, frames)));

        public static Timecode Tc(int seconds, int frames) => new Timecode(CFrameRate.DefaultFrameRate, 0, 0, (byte)seconds, (byte)frames);
    }

    // One class: InputActionManager hands out uids without a lock, so its callers run one at a time.
    public class IOActionManagementTests
    {
        private static MidiMessage Midi(params byte[] bytes) => new MidiMessage(bytes);

        // A GPI input action on line 1 (On) in slot 0: a pulse on line 2 does not fire it, a pulse
        // on line 1 fires it once, and the line falling back at the pulse's end does not.
        [Fact]
        public void AGpiPulseOnTheConfiguredLineFiresTheInputAction()
        {
            var fired = new List<string>();
            using (var config = new MultiInputActionsConfiguration(1, (o, e) => { lock (fired) fired.Add(e.Data.ToString()); }))
            {
                config.ConfigureAction(0, new GpioInputActionEventArgs(new GpiCollection(new Gpi(1, Gpi.State.On)), true, false));
                var dest = (GpiSignalDest)config.GetRoutableDest(0);
                var source = new GpiSignalSource(50, 2);
                // What the GPI router does once it has found both ends by address.
                dest.SourceSummer.AddSource(new RoutableLeg<IGpiSource>(source, 0), 0);
                dest.SourceSummer.AddSource(new RoutableLeg<IGpiSource>(source, 1), 1);

                source.GenerateOutput(new GpoCollection(new Gpo(2, Gpo.State.PulseOn)));
                source.GenerateOutput(new GpoCollection(new Gpo(1, Gpo.State.PulseOn)));

                Assert.True(SpinWait.SpinUntil(() => dest.States.GetGpioState(1) == Gpio.State.NotSet
                    && dest.States.GetGpioState(2) == Gpio.State.NotSet, TimeSpan.FromSeconds(5)));
                lock (fired)
                    Assert.Equal(new[] { "[[1:On]]" }, fired);
            }
        }

        // A MIDI output action in slot 0 sends its message on its port when fired.
        [Fact]
        public void AFiredMidiOutputActionSendsItsMessage()
        {
            using (var config = new MultiOutputActionsConfiguration(1))
            {
                config.ConfigureAction(0, new MidiOutputActionEventArgs(Midi(0x90, 0x3C, 0x64), true, false, false));
                var sent = new List<string>();
                ((MidiSignalSource)config.GetRoutableSource(0)).GeneratedActivity += (s, e) => sent.Add(e.Data.ToString());

                config.FireAction(0);

                Assert.Equal(new[] { "90-3C-64" }, sent);
            }
        }

        // FireAllActions skips bypassed slots, fires slots past the end of the bypass list and
        // passes over empty ones; a GPI output action drives its line; SetArmed finds an action by
        // uid and a disarmed one stays silent.
        [Fact]
        public void FireAllHonoursBypassAndArming()
        {
            using (var config = new MultiOutputActionsConfiguration(4))
            {
                var sent = new List<string>();
                for (byte i = 0; i < 2; i++)
                {
                    config.ConfigureAction(i, new MidiOutputActionEventArgs(Midi((byte)(0xC0 + i), 0x01), true, false, false));
                    ((MidiSignalSource)config.GetRoutableSource(i)).GeneratedActivity += (s, e) => sent.Add(e.Data.ToString());
                }
                config.ConfigureAction(2, new GpioOutputActionEventArgs(new GpoCollection(new Gpo(3, Gpo.State.On)), true, false));
                var gpi = (GpiSignalSource)config.GetRoutableSource(2);

                config.FireAllActions(new[] { true, false });
                Assert.Equal(new[] { "C1-01" }, sent);
                Assert.Equal(Gpio.State.Set, gpi.States.GetGpioState(3));

                OutputActionManager.SetArmed(config.GetAction(1).Uid, false);
                config.FireAllActions(new bool[0]);
                Assert.Equal(new[] { "C1-01", "C0-01" }, sent);
            }
        }

        // Same kind of settings edits the slot's action in place (same uid, no BuiltAction);
        // another kind rebuilds the host, raising DestroyingAction while the old action is still
        // there, and unregisters the old action. Once disposed, a slot can no longer be built.
        [Fact]
        public void ReconfiguringASlotEditsOrRebuildsItsHost()
        {
            var events = new List<string>();
            var config = new MultiInputActionsConfiguration(2, (o, e) => { });
            config.BuiltAction += (s, e) => events.Add("built " + e.Index);
            config.DestroyingAction += (s, e) => events.Add("destroying " + e.Index + " " + (config.GetAction(e.Index) != null));

            config.ConfigureAction(1, new MidiInputActionEventArgs(Midi(0xB0, 0x07, 0x7F), true, false, false));
            int midiUid = config.GetAction(1).Uid;
            config.ConfigureAction(1, new MidiInputActionEventArgs(Midi(0xB0, 0x07, 0x00), true, true, false));
            Assert.Equal(midiUid, config.GetAction(1).Uid);
            Assert.True(config.GetAction(1).OneShot);
            Assert.Same(config.GetAction(1), InputActionManager.GetInputAction(midiUid));

            config.ConfigureAction(1, new EventInputActionEventArgs(new EventModuleInfo(7, 3), true, false));
            int eventUid = config.GetAction(1).Uid;
            Assert.Null(InputActionManager.GetInputAction(midiUid));
            Assert.False(config.GetActionIsRoutable(1));
            Assert.Equal(1, config.GetActionIndexFromEventModuleInfo(7, 3));
            Assert.Equal(-1, config.GetActionIndexFromEventModuleInfo(7, null));
            Assert.Null(config.Settings[0]);
            Assert.Throws<ArgumentOutOfRangeException>(() => config.ConfigureAction(2, new EventInputActionEventArgs(new EventInfo(1), true, false)));

            config.Dispose();
            Assert.Null(InputActionManager.GetInputAction(eventUid));
            Assert.Throws<NotSupportedException>(() => config.ConfigureAction(0, new EventInputActionEventArgs(new EventInfo(1), true, false)));
            Assert.Equal(new[] { "built 1", "destroying 1 True", "built 1", "destroying 1 True" }, events);
        }

        // Timecode input actions fire on exact timecodes as the reader steps forward, between
        // zones, backward and by jumps (the cached zones and the full search both).
        [Fact]
        public void TimecodeActionsFireOnTheirTimecodesWhateverWayTheReaderMoves()
        {
            var port = new TestTimecodePort();
            Singleton<TimecodePortManager>.Instance.Add(port, true);
            var fired = new List<string>();
            InputAction.FireHandler record = (o, e) => fired.Add(((InputAction)o).Data.ToString());
            var uids = new[] { 1, 1, 2, 4 }.Select(s =>
                InputActionManager.Create(new TimecodeInputActionEventArgs(TestTimecodePort.Tc(s, 0), true, false), record).Uid).ToList();

            port.Read(0, 5);   // before the first: nothing
            port.Read(1, 0);   // the next zone: both actions at 1 s
            port.Read(1, 10);  // between zones: nothing
            port.Read(2, 0);   // the next zone again
            port.Read(1, 0);   // back past the previous zone: full search
            port.Read(4, 0);   // a jump to the last action
            port.Read(3, 0);
            port.Read(4, 0);

            Assert.Equal(new[] { "00:00:01:00", "00:00:01:00", "00:00:02:00", "00:00:01:00", "00:00:01:00", "00:00:04:00", "00:00:04:00" }, fired);
            uids.ForEach(InputActionManager.Delete);
            Assert.Null(InputActionManager.GetInputAction(uids[0]));
        }
    }
}
