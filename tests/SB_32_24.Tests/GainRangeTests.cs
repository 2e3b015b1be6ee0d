using PRIRORA.IONet.Parameters;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.Annotations;
using Xunit;

namespace SB_32_24.Tests
{
    public class GainRangeTests
    {
        // The compensation point starts a third of the pad below the mic gain's initial 35 dB, and a
        // range shift moves both limits of the line gain range.
        [Fact]
        public void CompensationPointStartsAt25AndLineGainRangeFollowsTheShift()
        {
            var compensation = new MicGainCompensationRangeAttribute();
            Assert.Equal(25f, compensation.InitialValue);
            Assert.Equal(2d, compensation.BuildRange().LowerLimitDecibels);

            var range = new DecibelRange();
            range.ConfigureLineGainRange(false, 10);
            Assert.Equal(-18d, range.LowerLimitDecibels);
            Assert.Equal(16d, range.UpperLimitDecibels);
        }
    }
}
