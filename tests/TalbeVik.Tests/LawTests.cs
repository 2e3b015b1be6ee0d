using System;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Laws;
using Xunit;

namespace TalbeVik.Tests
{
    /// <summary>How a law maps control positions onto the values a function's prepare describes.</summary>
    public class LawTests
    {
        [Fact]
        public void BackEmfLawSpreadsARangeAroundZeroAcrossTheTravel()
        {
            var prepare = new RealPrepareEventArgs
            {
                TravelMin = -10, TravelMax = 10, ScaledMin = -10, ScaledMax = 10,
                MappingScale = ScaleType.BACKEMF, Skew = 2,
            };
            var law = new PositionConverter(prepare, 100);

            // A quarter travel from the middle is half the half width on the curve: 10 * sqrt(0.5).
            Assert.Equal(10 * Math.Sqrt(0.5), law.ControlToFunction(75), 6);
            Assert.Equal(-10 * Math.Sqrt(0.5), law.ControlToFunction(25), 6);
            Assert.Equal(75, law.FunctionToControl(law.ControlToFunction(75)), 6);
        }
    }
}
