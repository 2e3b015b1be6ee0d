using System.Linq;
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
            readonly GpiCollection gpis;
            public GpiInput(GpiCollection gpis) { this.gpis = gpis; }
            public override PRIRORA.NetworkTypes.InputActionLib.IInputActionData Data => gpis;
        }

        static GpiCollection Gpis(params (int number, Gpi.State state)[] gpis)
        {
            return new GpiCollection(gpis.Select(g => new Gpi(g.number, g.state)).ToList());
        }

        [Fact]
        public void OneShotGpiActionFiresOnAnOverlapThenDisarms()
        {
            int fired = 0;
            var action = new GpiInputAction(1, Gpis((3, Gpi.State.On), (4, Gpi.State.On)), (o, e) => fired++, true, true);
            var incoming = Gpis((4, Gpi.State.On), (9, Gpi.State.Off));

            Assert.True(action.ShouldFire(incoming));
            Assert.False(action.ShouldFire(Gpis((4, Gpi.State.Off))));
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
