using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.RoutingEngine.IO;
using Xunit;

namespace PRIRORA.GpiIO.Tests
{
    /// <summary>An output driver whose hardware is a record of the states written to it.</summary>
    internal sealed class RecordingOutputDriver : OutputDriverBase
    {
        public readonly List<string> Written = new List<string>();

        public RecordingOutputDriver(int lines) : base(lines) { }

        public override int Index => 1;

        protected override void UpdateHardware() => Written.Add(ToString());
    }

    /// <summary>An input driver fed states as its hardware would report them.</summary>
    internal sealed class FedInputDriver : InputDriverBase
    {
        public FedInputDriver(int lines) : base(lines) { }

        public override int Index => 1;

        public void Feed(params Gpio[] states) => ApplyStates(new GpioCollection(states.ToList()));
    }

    [Collection("GpiNet")]
    public class DriverTests
    {
        // A GPO message sets every line but those it turns Off, and the hardware is written
        // only when a line changes; activity names the changed lines only.
        [Fact]
        public void AnOutputDriverWritesItsHardwareOnlyForChangedLines()
        {
            var driver = new RecordingOutputDriver(3);
            var activity = new List<string>();
            driver.DetectedActivity += (s, e) => activity.Add(e.Data.ToString());

            driver.SendGpioMessage(new GpoCollection(new List<Gpo> { new Gpo(1, Gpo.State.PulseOff), new Gpo(2, Gpo.State.Off) }));
            driver.SendGpioMessage(new GpoCollection(new Gpo(1, Gpo.State.On)));
            driver.ResetAll();

            Assert.Equal(new[] { "GPI Output: [1:1][2:0][3:0]", "GPI Output: [1:0][2:0][3:0]" }, driver.Written);
            Assert.Equal(new[] { "[[1:On]]", "[[1:Off]]" }, activity);
        }

        // A source routed into an output driver drives the driver's line from the source's
        // routed line.
        [Fact]
        public void ARoutedSourceDrivesAnOutputDriverLine()
        {
            var input = new FedInputDriver(2);
            var output = new RecordingOutputDriver(2);
            Assert.True(output.SourceSummer.AddSource(new RoutableLeg<IGpiSource>(input, 0), 1));

            input.Feed(new Gpio(1, Gpio.State.Set), new Gpio(2, Gpio.State.Set));

            Assert.Equal(new[] { "GPI Output: [1:0][2:1]" }, output.Written);
        }

        // An input driver reports only the held lines that changed; numbers beyond its lines
        // and unchanged lines raise nothing.
        [Fact]
        public void AnInputDriverReportsOnlyChangedHeldLines()
        {
            var input = new FedInputDriver(2);
            var activity = new List<string>();
            input.GeneratedActivity += (s, e) => activity.Add(e.Data.ToString());

            input.Feed(new Gpio(2, Gpio.State.Set), new Gpio(5, Gpio.State.Set));
            input.Feed(new Gpio(1, Gpio.State.NotSet), new Gpio(2, Gpio.State.Set));

            Assert.Equal(new[] { "[[2:On]]" }, activity);
            Assert.Equal("GPI Input: [1:0][2:1]", input.ToString());
        }
    }
}
