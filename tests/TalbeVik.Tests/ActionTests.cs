using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.TalbeVik.InputActionLib;
using Xunit;

namespace TalbeVik.Tests
{
    /// <summary>When an input action fires: which incoming data matches it, and what arming and one-shot do.</summary>
    public class ActionTests
    {
        sealed class GpiInput : InputDataEventArgs
        {
            readonly GpioCollection gpis;
            public GpiInput(GpioCollection gpis) { this.gpis = gpis; }
            public override PRIRORA.NetworkTypes.InputActionLib.IInputActionData Data => gpis;
        }

        static GpioCollection Gpis(params (int number, Gpio.State state)[] gpis)
        {
            var collection = new GpioCollection();
            foreach (var g in gpis) collection.AddGpio(new Gpio(g.number, g.state));
            return collection;
        }

        [Fact]
        public void OneShotGpiActionFiresOnAnOverlapThenDisarms()
        {
            int fired = 0;
            var action = new GpiInputAction(1, Gpis((3, Gpio.State.Set), (4, Gpio.State.Set)), (o, e) => fired++, true, true);
            var incoming = Gpis((4, Gpio.State.Set), (9, Gpio.State.NotSet));

            Assert.True(action.ShouldFire(incoming));
            Assert.False(action.ShouldFire(Gpis((4, Gpio.State.NotSet))));
            action.Fire(new GpiInput(incoming));
            action.Fire(new GpiInput(incoming));

            Assert.Equal(1, fired);
            Assert.True(action.HasFired);
            Assert.False(action.Armed);
            Assert.True(action.Settings.HasFired);
        }

        [Fact]
        public void MidiActionMatchesAnyChannelOnlyWhenAskedTo()
        {
            var noteOnCh1 = new MidiMessage(new byte[] { 0x90, 60, 100 });
            var noteOnCh5 = new MidiMessage(new byte[] { 0x94, 60, 100 });
            var anyChannel = new MidiInputAction(1, noteOnCh1, null, true, false, respondToAllChannels: true);
            var oneChannel = new MidiInputAction(2, noteOnCh1, null, true, false, respondToAllChannels: false);

            Assert.True(anyChannel.ShouldFire(noteOnCh5));
            Assert.False(oneChannel.ShouldFire(noteOnCh5));
            Assert.True(oneChannel.ShouldFire(new MidiMessage(new byte[] { 0x90, 60, 100 })));
            Assert.False(anyChannel.ShouldFire(new MidiMessage(new byte[] { 0x94, 61, 100 })));
        }
    }
}
