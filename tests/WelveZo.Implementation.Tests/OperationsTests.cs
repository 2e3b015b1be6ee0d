using System;
using System.Linq;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Ownership;
using Xunit;

namespace PRIRORA.WelveZo.Implementation.Tests
{
    public class OperationsTests
    {
        [Fact]
        public void EachOperationIsFoundByItsOpcodeAndItsType()
        {
            var operations = OperationContainer.Instance.ToArray();

            Assert.Equal(new uint[] { 0, 1, 2, 3, 4, 5, 6 }, operations.Select(o => o.OpCode).OrderBy(c => c));
            foreach (var operation in operations)
            {
                Assert.True(OperationContainer.Instance.TryGetOperation(operation.OpCode, out var byCode));
                Assert.True(OperationContainer.Instance.TryGetOperation(operation.GetType(), out var byType));
                Assert.Same(operation, byCode);
                Assert.Same(operation, byType);
            }
            Assert.False(OperationContainer.Instance.TryGetOperation(7u, out _));
        }

        [Fact]
        public void SetAndUpdateNeedStateDataWhileGetNeedsOnlyIds()
        {
            Assert.Throws<ArgumentNullException>(() => new Arguments(Result.Set));
            Assert.Throws<ArgumentException>(() => new Arguments(Result.Update,
                new[] { new ParameterStateCollection(ParameterId.AdcClip, new ParameterData[] { null }) }));

            Assert.Equal(Result.Get, new Arguments(Result.Get, new[] { new ParameterStateCollection(ParameterId.AdcClip) }).Result);
            Assert.Null(new Arguments(Result.None).ParameterStates);
        }

        [Fact]
        public void StatesMergeOnlyForTheSameParameter()
        {
            var clips = new ParameterStateCollection(ParameterId.AdcClip, new[] { new ParameterChannelData(0u, true) });
            var more = new ParameterStateCollection(ParameterId.AdcClip, new[] { new ParameterChannelData(1u, false) });

            Assert.Null(clips.Merge(new ParameterStateCollection(ParameterId.GpiState, new[] { new ParameterChannelData(0u, true) })));
            Assert.Same(clips, clips.Merge(new ParameterStateCollection(ParameterId.AdcClip)));
            Assert.Equal(new uint?[] { 0, 1 }, clips.Merge(more).States.Cast<ParameterChannelData>().Select(s => s.Channel));
        }

        [Fact]
        public void ComponentIdFollowsHowTheStateIsAddressed()
        {
            Assert.Equal(new ComponentId(ParameterId.AdcClip, 5u), new ParameterChannelData(5u, true).BuildComponentId(ParameterId.AdcClip));
            Assert.Equal(new ComponentId(ParameterId.DeviceProtect), new ParameterChannelData(null, true).BuildComponentId(ParameterId.DeviceProtect));
            Assert.Equal(new ComponentId(ParameterId.Owner, DomainId.Gpo, 2),
                new OwnershipDomainData(new Domain(DomainId.Gpo, 2, 0), null).BuildComponentId(ParameterId.Owner));
        }
    }
}
