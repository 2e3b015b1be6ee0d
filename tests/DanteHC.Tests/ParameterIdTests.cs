using System.Linq;
using PRIRORA.DanteHC;
using PRIRORA.DanteHC.Annotations;
using PRIRORA.WelveZo;
using Xunit;

namespace DanteHC.Tests
{
    public class ParameterIdTests
    {
        // GPIO features come with the 2.0 HC contract; the original ones exist from the implicit
        // pre-contract version on; the contracts attribute lists the whole history.
        [Fact]
        public void GpioFeaturesStartAtContractTwo()
        {
            Assert.True(DeviceParameterId.Name.IsPresentInVersion(ContractVersions.PreContractsImplicitVersion));
            Assert.False(DeviceParameterId.GpioFitted.IsPresentInVersion(ContractVersions.VersionOnePointZero));
            Assert.True(DeviceParameterId.GpioFitted.IsPresentInVersion(ContractVersions.VersionTwoPointZero));
            Assert.False(GpiOutputParameterId.LocalOwnership.IsPresentInVersion(ContractVersions.VersionOnePointZero));

            Assert.Equal(ContractVersions.History.ToArray(), new DanteHcDeviceContractsAttribute().Versions);
        }
    }
}
