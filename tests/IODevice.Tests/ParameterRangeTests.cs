using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet;
using Xunit;

namespace PRIRORA.IODevice.Tests
{
    public enum TestParameterId
    {
        [Factory(typeof(BitFactory))] Phantom,
        [Factory(typeof(BitFactory)), ReadOnly(true)] Lock,
        [Factory(typeof(BitFactory)), Snapshotted] Polarity,
        NoFactory,
    }

    /// <summary>Builds each parameter as the device bit numbered after its enum entry.</summary>
    internal sealed class BitFactory : ParameterFactory
    {
        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            var entry = context.Name.Substring(context.Name.LastIndexOf('.') + 1);
            var index = (ushort)(int)Enum.Parse(typeof(TestParameterId), entry);
            return new OneBitDeviceParameter((IParameterBitField)context.Host, index, context.Name, false);
        }
    }

    public class ParameterRangeTests
    {
        static ParameterRangeTests()
        {
            ParameterFactoryRepository.Instance.RegisterParameterFactory(new BitFactory());
        }

        // A device's parameters are built from its enum: each entry's factory builds it and its
        // attributes make it read-only or snapshotted; only snapshotted, writable ones are saved
        // and recalled.
        [Fact]
        public void ParametersAreBuiltFromTheirEnumAndSnapshotted()
        {
            var device = new TestDevice(new TestDevicesHost(), SignalFlows.Tx);
            var parameters = ParameterRangeBuilder.Instance.BuildParameters<TestParameterId>(device);

            Assert.Equal(typeof(TestParameterId).FullName + ".Phantom", parameters[TestParameterId.Phantom].Name);
            Assert.True(parameters[TestParameterId.Lock].IsReadOnly);
            Assert.True(parameters[TestParameterId.Polarity].IsSnapshottable);
            Assert.Null(parameters[TestParameterId.NoFactory]);

            Assert.True(parameters[TestParameterId.Polarity].RequestSetValue(true));
            var snapshot = parameters.TakeSnapshotOfParameters();
            Assert.Equal(new object[] { TestParameterId.Polarity }, snapshot.ValuesByKey.Keys.ToArray());

            parameters[TestParameterId.Polarity].RequestSetValue(false);
            Assert.True(parameters.ApplySnapshot(snapshot));
            Assert.Equal(1, device.Bits[(int)TestParameterId.Polarity]);
        }

        // A device's parameter list copies into a list, and reports only the parameters it holds.
        [Fact]
        public void ParametersCopyIntoAListAndHoldOnlyTheirOwnKeys()
        {
            var parameters = new EnumeratedParametersCollection<TestParameterId>(
                new Dictionary<TestParameterId, DeviceParameter> { { TestParameterId.Phantom, null } });

            Assert.Equal(TestParameterId.Phantom, parameters.ToList().Single().Key);
            Assert.False(((IReadOnlyDictionary<TestParameterId, DeviceParameter>)parameters).ContainsKey(TestParameterId.Lock));
        }
    }
}
