using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkAdapterSetup;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using Xunit;

namespace NetworkAdapterSetup.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    public class AdapterSetupTests
    {
        static List<ValueEventArgs> Watch(FunctionId function, out EventAssignerControl control)
        {
            var shown = new List<ValueEventArgs>();
            control = new EventAssignerControl("Watch " + function.Name, AssignerRegularity.Global, 0, 0);
            control.DisplayChanged += (s, e) => shown.Add(e);
            TestAssigner.Instance.AssignById(control, function, AssignerFunctionLocation.Local);
            return shown;
        }

        [Fact]
        public void ASettingsChangeForAnAdapterThatIsNotFoundIsRefusedAndTheListSentAgain()
        {
            var assigner = TestAssigner.Instance;
            new AdapterConfigurationChangeFunctions();
            var shown = Watch(new FunctionId("AdaptersList", AssignerRegularity.Actual, 0, 0), out var control);
            int before = shown.Count;

            control.Send(new IpSettingsValueEventArgs { UniqueAdapterIdentifier = "NoSuchAdapter", Mode = AdapterAddressMode.Fixed,
                                                        IpAddress = "127.0.0.2", SubnetMask = "255.0.0.0", Gateway = "127.0.0.1" });

            var resent = Assert.IsType<IpSettingsListValueEventArgs>(shown[before]);
            Assert.Empty(resent.IpSettingsList);
        }

        [Fact]
        public void TheSubnetFunctionsFollowTheAssignedAdaptersClashState()
        {
            var config = new AdapterConfig("001B44113AB7", "Ethernet");
            var led = new SubnetValidationErrorFunction(NetAdapterId.DantePrimary);
            var info = new AdapterSubnetValidationAssignerFunction(NetAdapterId.DantePrimary);
            led.AssignAdapterSubnetValidationInstance(config);
            info.AssignAdapterSubnetValidationSetup(config);
            var ledShown = Watch(led.Id, out _);
            var infoShown = Watch(info.Id, out _);

            config.SetSubnetClashStatus(true, "same subnet as LAN");
            Assert.Equal(LedStatus.On, ((LedValueEventArgs)ledShown[ledShown.Count - 1]).LedStatus);
            var clash = Assert.IsType<SubnetValidationValueEventArgs>(infoShown[infoShown.Count - 1]);
            Assert.True(clash.SubnetIsClashing);
            Assert.Equal("same subnet as LAN", clash.SubnetClashErrorStr);

            config.SetSubnetClashStatus(false, null);
            Assert.Equal(LedStatus.Off, ((LedValueEventArgs)ledShown[ledShown.Count - 1]).LedStatus);
            Assert.False(((SubnetValidationValueEventArgs)infoShown[infoShown.Count - 1]).SubnetIsClashing);
        }
    }
}
