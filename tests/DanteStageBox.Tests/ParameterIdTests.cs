using PRIRORA.DanteStageBox;
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo;
using Xunit;

namespace DanteStageBox.Tests
{
    public class ParameterIdTests
    {
        // The analogue input ids reach the protocol's parameter ids the way 178's parameter builders
        // read them, and the contract 1.0 features are missing from a pre-contract stage box.
        [Fact]
        public void AnalogueInputIdsMapToProtocolIdsAndVersionOneFeaturesStartAtContractOne()
        {
            var map = AttributeHelpers.GetFromEnumEntries<AnalogueInputParameterId, ParameterIdAttribute>();
            Assert.Equal(ParameterId.InputMute, map[AnalogueInputParameterId.Mute].ParameterId);
            Assert.Equal(ParameterId.MicCompensation, map[AnalogueInputParameterId.MicGainCompensationPoint].ParameterId);
            Assert.Equal(ParameterId.Owner, map[AnalogueInputParameterId.LocalOwnership].ParameterId);
            Assert.Null(map[AnalogueInputParameterId.Level]);

            Assert.True(AnalogueInputParameterId.Mute.IsPresentInVersion(ContractVersions.PreContractsImplicitVersion));
            Assert.False(AnalogueInputParameterId.LimiterIn.IsPresentInVersion(ContractVersions.PreContractsImplicitVersion));
            Assert.True(AnalogueInputParameterId.LimiterIn.IsPresentInVersion(ContractVersions.VersionOnePointZero));
        }
    }
}
