using System;
using System.IO;
using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.CmdInterp;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.DanteHC.Bridge.Reporting;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.GenericControl;
using PRIRORA.DualDomainRouting;
using PRIRORA.IONet;
using PRIRORA.IONet.Connections;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.TestHarnessArgs;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;
using static DanteHC.Bridge.Tests.Server;
using Action = PRIRORA.NetworkTypes.TestHarnessArgs.TestHarnessDanteHcConfigValueEventArgs.TestHarnessDanteHcConfigAction;

namespace DanteHC.Bridge.Tests
{
    public class DanteHcBridgeTests
    {
        // The configuration file of an older version is read as version 1.1, its devices' outputs
        // those of their inputs, and is written back in the current form.
        [Fact]
        public void AnOlderConfigurationFileIsReadAsTheCurrentVersionAndWrittenBack()
        {
            var hc = Configuration.GetConfigurationAtBlacklightPortNumber(2);
            Assert.Equal(new[] { 1, 1 }, new[] { Configuration.MajorVersion, Configuration.MinorVersion });
            Assert.Equal("hc-1", hc.DeviceName);
            Assert.Same(hc.DualDomainChannels, hc.DualDomainOutputs);
            Assert.Contains("<MajorVersion>1</MajorVersion>", File.ReadAllText(ConfigFile));
        }

        // A Dante HC configured at Blacklight port 2 appears on the Dante network: it is detected, the
        // console's Blacklight terminal 2 is joined both ways to the HC's Blacklight terminal, and the
        // IP addresses function of port 2 exposes it.
        [Fact]
        public void AConfiguredDanteHcIsDetectedAndJoinedToItsBlacklightPort()
        {
            var detector = Composition.GetExportedValues<IServerBootstrapComponent>().OfType<ConfiguredDeviceDetector>().Single();
            AddHc("hc-1", 1);

            Assert.True(Until(() => detector.ConfiguredDevices.Any(d => d.Name == "hc-1")));
            var device = detector.ConfiguredDevices.Single(d => d.Name == "hc-1");
            var desk = new Terminal(NetManager.Instance.LocalId, 2);
            var hc = new Terminal(device.NetHost.Address.HostID, 1);
            Assert.True(Until(() => NetManager.Instance.Connections.GetConnection(new ConnectionID(desk, hc, SignalFlows.Tx)) != null
                                 && NetManager.Instance.Connections.GetConnection(new ConnectionID(hc, desk, SignalFlows.Tx)) != null));
            var ip = (DeviceIpAddressesAssignerFunction)((PRIRORA.AssignerLib.IAssignerInternals)PRIRORA.AssignerLib.Assigner.TheAssigner)
                .FindFunctionLocally(PortFunction("DanteHcDeviceIpAddress", 2));
            Assert.True(Until(() => ip.DeviceDriver == device));
        }

        // A name entered at port 1's name function renames the device configured there (its location
        // and channels kept), is shown, and is saved to the configuration file.
        [Fact]
        public void ANameEnteredAtAPortRenamesItsDeviceAndIsSaved()
        {
            var before = Configuration.GetConfigurationAtBlacklightPortNumber(1);
            var name = new Control(PortFunction("DanteHcDeviceName", 1));

            name.Send(new TextValueEventArgs("hc-renamed"));

            var after = Configuration.GetConfigurationAtBlacklightPortNumber(1);
            Assert.Equal("hc-renamed", after.DeviceName);
            Assert.Equal(before.Location, after.Location);
            Assert.Same(before.DualDomainChannels, after.DualDomainChannels);
            Assert.Equal("hc-renamed", ((TextValueEventArgs)name.Shown).TxtValue);
            Assert.Contains("<DeviceName>hc-renamed</DeviceName>", File.ReadAllText(ConfigFile));
        }

        // A VTL count entered at port 1's input count function keeps that many of the 512 channels as
        // virtual tie-lines, before a block of dual-domain channels filling the rest (the display shows
        // the count); a count above 512 is refused.
        [Fact]
        public void AVtlCountKeepsThatManyTieLinesBeforeTheDualDomainChannels_AndOneAbove512IsRefused()
        {
            var inputs = new Control(PortFunction("DanteHcDeviceInputVtlCount", 1));
            var outputs = new Control(PortFunction("DanteHcDeviceOutputVtlCount", 1));
            var outputsBefore = Configuration.GetConfigurationAtBlacklightPortNumber(1).DualDomainOutputs;

            inputs.Send(new TextValueEventArgs("64"));
            outputs.Send(new TextValueEventArgs("513"));

            var hc = Configuration.GetConfigurationAtBlacklightPortNumber(1);
            Assert.Equal(new[] { 448, 64 }, new int[] { hc.DualDomainChannels.ChannelCount, hc.DualDomainChannels.StartingChannelOffset });
            Assert.Same(outputsBefore, hc.DualDomainOutputs);
            Assert.Equal(64, ((IntValueEventArgs)inputs.Shown).IntValue);
        }

        // Blacklight is told each configured port's device type, from its location and SRC, and
        // when they change; each type a configuration can give has one handler.
        [Fact]
        public void BlacklightIsToldTheConfiguredDeviceTypeOfEachPortAndHasItsHandler()
        {
            var configurable = new[] { Location.Local, Location.Remote }.SelectMany(l => new[] { l.ToBlacklightDeviceType(false), l.ToBlacklightDeviceType(true) });
            Assert.Equal(configurable.OrderBy(t => t), Composition.GetExportedValues<IHandlesBlacklightDeviceType>().Select(h => h.HandledDeviceType).OrderBy(t => t));

            var types = Composition.GetExportedValue<ISpecifiesConfiguredDeviceTypes>();
            int changes = 0;
            types.DeviceTypesByPortNumberChanged += (s, e) => changes++;

            Configuration.UpdateDeviceConfiguration(new DeviceConfiguration(5, "hc-5", Location.Remote, new DualDomainChannelsConfiguration(), new DualDomainChannelsConfiguration(), true));

            Assert.Equal(1, changes);
            Assert.Equal(BlacklightDeviceType.DanteSrcInternal, types.DeviceTypeByPortNumber[5]);
            Assert.Equal(BlacklightDeviceType.DanteOnboard, types.DeviceTypeByPortNumber[2]);
            Configuration.RemoveConfigurationAtBlacklightPort(5);
            Assert.False(types.DeviceTypeByPortNumber.ContainsKey(5));
        }

        // The HC CONFigure command writes a port's device (both channel ranges given), then a
        // channel-only update keeps the other range, and delete removes it.
        [Fact]
        public void TheConfigureCommandWritesUpdatesAndDeletesAPortsDevice()
        {
            Interp.Instance.AddCmd(Composition.GetExportedValues<PRIRORA.DraneNo.IODevice.Diagnostics.IDeviceCommand>().Select(c => c.BuildCmd()).Single(c => c.Name == "HC"));

            Run("HC CONF 3 hc-3 Remote -s -i 8 -x 4 -o 2 -z 0");
            var hc = Configuration.GetConfigurationAtBlacklightPortNumber(3);
            Assert.Equal(new object[] { "hc-3", Location.Remote, true, (ushort)8, (ushort)4, (ushort)2 },
                new object[] { hc.DeviceName, hc.Location, hc.HasSrc, hc.DualDomainChannels.ChannelCount, hc.DualDomainChannels.StartingChannelOffset, hc.DualDomainOutputs.ChannelCount });

            Run("HC CONF 3 -o 6 -z 1");
            var updated = Configuration.GetConfigurationAtBlacklightPortNumber(3);
            Assert.Same(hc.DualDomainChannels, updated.DualDomainChannels);
            Assert.Equal(new[] { 6, 1 }, new int[] { updated.DualDomainOutputs.ChannelCount, updated.DualDomainOutputs.StartingChannelOffset });

            Run("HC CONF 3 -d");
            Assert.Null(Configuration.GetConfigurationAtBlacklightPortNumber(3));
        }

        // The HC CONFigure command writes a device at a port that has none yet with no channel range
        // given: none is reserved.
        [Fact]
        public void TheConfigureCommandWritesANewPortsDeviceWithoutChannelRanges()
        {
            Interp.Instance.AddCmd(Composition.GetExportedValues<PRIRORA.DraneNo.IODevice.Diagnostics.IDeviceCommand>().Select(c => c.BuildCmd()).Single(c => c.Name == "HC"));

            Run("HC CONF 7 hc-7 Remote");
            var hc = Configuration.GetConfigurationAtBlacklightPortNumber(7);
            Assert.Equal(new object[] { "hc-7", Location.Remote, (ushort)0, (ushort)0 },
                new object[] { hc.DeviceName, hc.Location, hc.DualDomainChannels.ChannelCount, hc.DualDomainOutputs.ChannelCount });
            Configuration.RemoveConfigurationAtBlacklightPort(7);
        }

        // A configuration made new, as when there is no file yet, keeps local IO set as not fitted
        // once saved and read back.
        [Fact]
        public void ANewConfigurationKeepsLocalIoNotFittedWhenSavedAndReadBack()
        {
            var configuration = new GlobalConfiguration();
            configuration.SetIsLocalIoFitted(false);
            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(GlobalConfiguration));
            var file = new MemoryStream();

            serializer.WriteObject(file, configuration);
            file.Position = 0;

            Assert.False(((GlobalConfiguration)serializer.ReadObject(file)).IsLocalIOFitted);
        }

        // The test harness's configuration function sets a port's configuration and reports it back;
        // once removed, the port is reported as not configured.
        [Fact]
        public void TheTestHarnessSetsAndRemovesAPortsConfiguration()
        {
            var harness = new Control(new FunctionId("TestHarness.DanteHc.Config", AssignerRegularity.TestHarness, 0, 0));

            harness.Send(new TestHarnessDanteHcConfigValueEventArgs(4, Action.SetConfig, "hc-4", "remote", 16, 32, true));
            var reply = (TestHarnessDanteHcConfigValueEventArgs)harness.Shown;
            Assert.Equal(new object[] { Action.LogActive, "hc-4", "Remote", (ushort)16, (ushort)32, true },
                new object[] { reply.DanteHcConfigAction, reply.DanteHcName, reply.Location, reply.DualDomainChannelCount, reply.DualDomainChannelOffset, reply.HasSampleRateConverter });

            harness.Send(new TestHarnessDanteHcConfigValueEventArgs(4, Action.Remove, null, null, 0, 0, false));
            Assert.Null(Configuration.GetConfigurationAtBlacklightPortNumber(4));
            Assert.Equal("This Dante HC port is not configured", ((TestHarnessDanteHcConfigValueEventArgs)harness.Shown).DanteHcName);
        }

        // A port's host ID (its resources usage reporter's) is that of the host named by the port's
        // device: the default until that host is registered, and again once it is withdrawn.
        [Fact]
        public void APortsHostIdFollowsTheHostOfItsConfiguredDevice()
        {
            Configuration.UpdateDeviceConfiguration(new DeviceConfiguration(6, "hc-host", Location.Local, new DualDomainChannelsConfiguration(), new DualDomainChannelsConfiguration()));
            var provider = new DanteHcHostIdProvider(6);
            int changes = 0;
            provider.HostIdChanged += (s, e) => changes++;
            Assert.Equal(HostID.Default, provider.HostId);

            var host = new Host("hc-host", new DeviceID("hc-host-1"), new Classification("Dante HC"));
            NetManager.Instance.Domains.Register(host);
            Assert.Equal(host.HostID, provider.HostId);

            NetManager.Instance.Domains.Deregister(host.Address);
            Assert.Equal(HostID.Default, provider.HostId);
            Assert.Equal(2, changes);
            Configuration.RemoveConfigurationAtBlacklightPort(6);
        }

        /// <summary>Types the line at the server's command interpreter.</summary>
        private static void Run(string line)
        {
            TextReader input = Console.In;
            Console.SetIn(new StringReader(line + Environment.NewLine));
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(input); }
        }
    }
}
