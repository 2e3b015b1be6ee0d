using System.Linq;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.PriroraVendor.Annotations;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Parameters;
using PRIRORA.Severity;
using PRIRORA.WelveZo.Ownership;
using Xunit;

namespace PRIRORA.DraneNo.IODevice.Tests
{
    public class OwnershipTests
    {
        private sealed class ChannelParameters : IHostsDeviceParameters
        {
            public SeverityTraceSource Trace { get; } = new SeverityTraceSource("OwnershipTests");
            public bool CanBeWrittenTo => true;
            public Families Family => Families.Device;
            public string ParameterNamePrefix => string.Empty;
            public string ParameterNameSuffix => string.Empty;
        }

        private enum ChannelParameterId
        {
            [SubjectToOwnership] Gain,
            Label,
        }

        // This host's view of a device's ownership: another console's owner reads OwnedByOther and
        // a device that reports no owner reads Error; a request may release the device (NotOwned
        // sends no owner) but never hand it to another. The ownership context governs only the
        // parameters whose ids are marked subject to ownership.
        [Fact]
        public void OwnershipStateFollowsTheOwnerAndGovernsOnlyMarkedParameters()
        {
            var host = new ChannelParameters();
            var state = new LocalOwnershipStateDeviceParameter(new ParameterContext { Host = host, Name = "LocalOwnership" });

            Assert.True(state.ConvertNativeValueToFormattedValue(new Owner(new OwnerId(7), new OwnerName("OTHERDESK")), out var shown));
            Assert.Equal(OwnershipState.OwnedByOther, shown);
            Assert.True(state.ConvertNativeValueToFormattedValue(Owner.None, out shown));
            Assert.Equal(OwnershipState.Error, shown);
            Assert.True(state.ConvertFormattedValueToNativeValue(OwnershipState.NotOwned, out var sent));
            Assert.Equal(Owner.None, sent);
            Assert.False(state.ConvertFormattedValueToNativeValue(OwnershipState.OwnedByOther, out _));

            var gain = new SwitchDeviceParameter(new ParameterContext { Host = host, Name = "Gain" });
            var label = new SwitchDeviceParameter(new ParameterContext { Host = host, Name = "Label" });
            var context = new SpecifiedOwnershipContext<ChannelParameterId>(state, new PRIRORA.IONet.Domains.Domain[0],
                id => id == ChannelParameterId.Gain ? (DeviceParameter)gain : label);
            Assert.Equal(new DeviceParameter[] { gain }, context.ParametersSubjectToOwnership.ToArray());
        }
    }
}
