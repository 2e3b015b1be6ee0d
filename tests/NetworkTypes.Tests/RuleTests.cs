using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using Xunit;

namespace NetworkTypes.Tests
{
    public class RuleTests
    {
        [Fact]
        public void LegendPicksLongestThatFits()
        {
            var legends = new[] { "Gain", "Gn", "Input Gain" };
            Assert.Equal("Gain", PrepareEventArgs.LegendNotLongerThan(legends, 5));
            Assert.Equal("", PrepareEventArgs.LegendNotLongerThan(legends, 1));
            Assert.Equal("", PrepareEventArgs.LegendNotLongerThan(null, 5));
        }

        [Fact]
        public void StringListPicksLongestThatFits()
        {
            var strings = new StringListValueEventArgs(new List<string> { "Input Gain", "Gain", "Gn" });
            Assert.Equal("Gain", strings.StringNotLongerThan(5));
            Assert.Equal("", strings.StringNotLongerThan(1));
            Assert.Equal("", new StringListValueEventArgs(new List<string>()).LongestString());
        }

        [Fact]
        public void NegotiatingAndPasswordCountAsConnected()
        {
            Assert.True(ServerConnectionStatus.ConnectedNegotiating.IsConnected());
            Assert.True(ServerConnectionStatus.ConnectedRequiresPassword.IsConnected());
            Assert.False(ServerConnectionStatus.RejectedConnection.IsConnected());
        }

        [Fact]
        public void UnknownDurationFallsBackToStandard()
        {
            Assert.Equal(5, StatusMessageDuration.Short.GetDurationInSeconds());
            Assert.Equal(15, ((StatusMessageDuration)99).GetDurationInSeconds());
        }

        [Fact]
        public void OppositeStyleSwapsSourceAndDestination()
        {
            Assert.Equal(IoStyle.Destination, IoStyle.Source.GetOppositeStyle());
            Assert.Equal(IoStyle.None, IoStyle.None.GetOppositeStyle());
        }
    }
}
