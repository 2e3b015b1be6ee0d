using PRIRORA.MixedFormatStageBox;
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo;
using Xunit;

namespace MixedFormatStageBox.Tests
{
    public class ParameterIdTests
    {
        // The mic input ids reach the protocol's parameter ids, and they exist from the initial 2.0
        // contract on, not before.
        [Fact]
        public void MicInputIdsMapToProtocolIdsFromContractTwo()
        {
            var map = AttributeHelpers.GetFromEnumEntries<AnalogueInputWithMicParameterId, ParameterIdAttribute>();
            Assert.Equal(ParameterId.InputMute, map[AnalogueInputWithMicParameterId.Mute].ParameterId);
            Assert.Equal(ParameterId.AnalogueInputMode, map[AnalogueInputWithMicParameterId.Mode].ParameterId);
            Assert.Equal(ParameterId.PadState, map[AnalogueInputWithMicParameterId.Pad].ParameterId);
            Assert.Equal(ParameterId.AdcClip, map[AnalogueInputWithMicParameterId.SignalClipFlag].ParameterId);

            Assert.False(AnalogueInputWithMicParameterId.Pad.IsPresentInVersion(new Version(1, 0)));
            Assert.True(AnalogueInputWithMicParameterId.Pad.IsPresentInVersion(ContractVersions.InitialVersion));
        }
    }
}
