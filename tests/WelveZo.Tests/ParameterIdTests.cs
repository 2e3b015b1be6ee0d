using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using Xunit;

namespace WelveZo.Tests
{
    public class ParameterIdTests
    {
        [Fact]
        public void Flags_FollowTheParameterAttributes()
        {
            Assert.True(ParameterId.MicGain.IsDereferencedByChannel());
            Assert.True(ParameterId.MicGain.IsResettable());
            Assert.False(ParameterId.OperatingLevel.IsDereferencedByChannel());
            Assert.False(ParameterId.OperatingLevel.IsResettable());
            Assert.True(ParameterId.Owner.IsDereferencedByOwnershipDomain());
            Assert.False(ParameterId.Owner.IsDereferencedByChannel());
            Assert.True(ParameterId.SerialData.UsesStatelessStream());
            Assert.True(ParameterId.GpoState.ShouldBypassBuffering());
            Assert.False(ParameterId.GpiState.ShouldBypassBuffering());
            Assert.False(((ParameterId)3).IsDefined());
        }

        [Fact]
        public void WorkCost_IsTheDeclaredCostOrTheDefault()
        {
            Assert.Equal(100u, ParameterId.MicGain.CalculateWorkCostInMs());
            Assert.Equal(PRIRORA.WelveZo.Annotations.WorkCostAttribute.DefaultWorkCostMs, ParameterId.BulkStatus.CalculateWorkCostInMs());
        }

        [Fact]
        public void DependencyOrdered_ListsEachParameterOnceAfterItsDependencies()
        {
            var ordered = ParameterIdHelpers.DependencyOrdered.ToList();
            Assert.Equal(ParameterIdHelpers.Defined.OrderBy(p => p), ordered.OrderBy(p => p));
            Assert.Equal(new[] { ParameterId.OperatingLevel, ParameterId.PadState, ParameterId.AutoPadEnable }, ParameterIdHelpers.GetDependencies(ParameterId.MicGain));
            foreach (var parameterId in ordered)
            {
                Assert.All(ParameterIdHelpers.GetDependencies(parameterId), d => Assert.True(ordered.IndexOf(d) < ordered.IndexOf(parameterId)));
            }
            // Parameters that are not per channel come first.
            Assert.True(ordered.FindLastIndex(p => !p.IsDereferencedByChannel()) < ordered.FindIndex(p => p.IsDereferencedByChannel()));
        }

        [Fact]
        public void ComponentIdBuild_TakesChannelOrDomainAsTheParameterNeeds()
        {
            var micGain = ComponentId.Build(ParameterId.MicGain, 3);
            Assert.Equal(ComponentId.Build(ParameterId.MicGain, 3), micGain);
            Assert.NotEqual(ComponentId.Build(ParameterId.MicGain, 4), micGain);
            Assert.Equal("MicGain [3]", micGain.ToString());

            Assert.Equal(0u, ComponentId.Build(ParameterId.OperatingLevel, 3).Channel);

            Assert.Null(ComponentId.Build(ParameterId.Owner, 2));
            var owner = ComponentId.Build(ParameterId.Owner, 2, DomainId.Gpo);
            Assert.True(owner.OwnershipDomainIdApplies);
            Assert.Equal("Owner [Gpo][2]", owner.ToString());
            Assert.NotEqual(ComponentId.Build(ParameterId.Owner, 2, DomainId.Device), owner);
        }
    }
}
