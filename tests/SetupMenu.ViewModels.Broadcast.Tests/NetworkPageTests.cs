using System;
using System.Collections.Generic;
using System.Linq;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig;
using PRIRORA.TalbeVik;
using PRIRORA.UIFramework.Assigner;
using Xunit;

namespace SetupMenu.ViewModels.Broadcast.Tests
{
    /// <summary>
    /// The network page of the setup menu's system page on a broadcast console, loaded in the system page's scope as that
    /// page loads it (the rest of the system page needs the console's screen and hardware configuration), joined to the
    /// audio server's adapter list and adapter connection list. A process holds one page (its controls have fixed ids),
    /// so the tests share it.
    /// </summary>
    internal sealed class NetworkPage
    {
        private static readonly Lazy<NetworkPage> instance = new Lazy<NetworkPage>(() => new NetworkPage());

        public static NetworkPage Instance => instance.Value;

        public readonly NetworkConfigViewModel Network;
        private readonly ServerFunction adapters;
        private readonly ServerFunction statuses;

        private NetworkPage()
        {
            TestMenu.Start();
            ProcessUtil.SetHardwarePlatform(HardwarePlatform.Broadcast);
            adapters = new ServerFunction(new FunctionId("FullAdapterConfigurationList", AssignerRegularity.Global, 0, 0));
            statuses = new ServerFunction(new FunctionId("FullAdapterConnectionList", AssignerRegularity.Global, 0, 0));
            NetworkConfigViewModel network = null;
            TestMenu.OnUi(() =>
            {
                network = new NetworkConfigViewModel();
                network.Load();
                new AssignerScope { NamePrefix = "System.", Regularity = AssignerRegularity.Global, Regular = 0, Index = 0 }.Load(network);
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(new ControlId("System.FullAdapterConfigurationList", AssignerRegularity.Global, 0, 0),
                    AssignerControlLocation.Local, adapters.Id, AssignerFunctionLocation.Local);
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(new ControlId("System.FullAdapterConnectionList", AssignerRegularity.Global, 0, 0),
                    AssignerControlLocation.Local, statuses.Id, AssignerFunctionLocation.Local);
            });
            Network = network;
            Assert.True(TestMenu.Eventually(() => adapters.JoinsEnded == 1 && statuses.JoinsEnded == 1));
        }

        /// <summary>The audio server's adapter list: each adapter as (id, connection name, address, connection order).</summary>
        public void ShowAdapters(params (string id, string name, string ip, int order)[] list) => TestMenu.OnUi(() =>
            adapters.SendToDisplays(new IpSettingsListValueEventArgs(list.Select(a => new IpSettingsValueEventArgs
            {
                UniqueAdapterIdentifier = a.id, ConnectionName = a.name, IpAddress = a.ip, SubnetMask = "255.255.255.0",
                Gateway = "0.0.0.0", Mode = AdapterAddressMode.Fixed, ExternalConnectionOrder = a.order,
            }).ToList())));

        /// <summary>The audio server's connection LED of each adapter.</summary>
        public void ShowStatuses(params (string id, LedStatus status)[] list) => TestMenu.OnUi(() =>
            statuses.SendToDisplays(new AdaptersConnectionStatusListValueEventArgs(list.Select(s =>
            {
                var led = new AdapterConnectionStatusLedValueEventArgs();
                led.SetAdapterIdentifier(s.id);
                led.SetLedValueEventArgs(LedValueEventArgs.Create(s.status, LedColourType.Green));
                return led;
            }).ToList())));
    }

    public class NetworkPageTests
    {
        // The network page's adapter rules, as the system page joins it: the adapters the server lists are offered in
        // their connection order with their connection names; an adapter picked for a role (the LAN) gives that role's
        // selector its settings and its connection LED, and asks for a restart; a later connection report lights that
        // LED in place.
        [Fact]
        public void AnAdapterPickedForARoleShowsItsSettingsAndConnection()
        {
            var page = NetworkPage.Instance;
            var network = page.Network;
            page.ShowStatuses(("eth1", LedStatus.Off), ("eth0", LedStatus.Off));
            page.ShowAdapters(("eth1", "Dante", "10.0.0.2", 1), ("eth0", "Office", "10.0.0.1", 0));
            Assert.True(TestMenu.Eventually(() => network.NetworkAdapters?.Count == 2));
            Assert.Equal(new[] { "eth0", "eth1" }, network.NetworkAdapters.Keys);
            Assert.Equal("Office", network.NetworkAdaptersNames["eth0"]);

            var lan = network.LanAdapterSelectionViewModel;
            TestMenu.OnUi(() => lan.AssignAdapterCommand.Execute("eth1"));
            Assert.Equal(("10.0.0.2", "Dante", true), (lan.IpAddress, lan.ShortAdapterName, lan.RestartRequired));
            Assert.Same(network.NetworkAdapters["eth1"].ConnectionStatus, lan.LedStatus);

            page.ShowStatuses(("eth1", LedStatus.On), ("eth0", LedStatus.Off));
            Assert.True(TestMenu.Eventually(() => lan.LedStatus.BoolLedState));
        }
    
        // The selection rules the page rests on: an adapter list sent again rebinds each role to the adapter of the name
        // it holds (its new settings), and a name that no listed adapter has leaves the role as it was.
        [Fact]
        public void ARoleFollowsItsAdapterAcrossListsAndIgnoresAnUnknownOne()
        {
            var page = NetworkPage.Instance;
            var network = page.Network;
            page.ShowStatuses(("eth1", LedStatus.Off), ("eth0", LedStatus.Off));
            page.ShowAdapters(("eth1", "Dante", "10.0.0.2", 1), ("eth0", "Office", "10.0.0.1", 0));
            Assert.True(TestMenu.Eventually(() => network.NetworkAdapters?.Count == 2));

            var dante = network.DantePrimaryAdapterSelectionViewModel;
            TestMenu.OnUi(() => dante.AssignAdapterCommand.Execute("eth0"));
            Assert.Equal("10.0.0.1", dante.IpAddress);
            page.ShowAdapters(("eth1", "Dante", "10.0.0.2", 1), ("eth0", "Office", "10.0.0.9", 0));
            Assert.True(TestMenu.Eventually(() => dante.IpAddress == "10.0.0.9"));
            Assert.Same(network.NetworkAdapters["eth0"].ConnectionStatus, dante.LedStatus);

            var secondary = network.DanteSecondaryAdapterSelectionViewModel;
            TestMenu.OnUi(() => secondary.AssignAdapterCommand.Execute("eth7"));
            Assert.Equal(("0.0.0.0", ""), (secondary.IpAddress, secondary.ShortAdapterName));
        }

        // An adapter the connection report does not list yet is still offered, with a connection LED of its own.
        [Fact]
        public void AnAdapterNotYetInTheConnectionReportIsListed()
        {
            var page = NetworkPage.Instance;
            var network = page.Network;
            page.ShowStatuses(("eth0", LedStatus.Off));
            page.ShowAdapters(("eth0", "Office", "10.0.0.1", 0), ("eth2", "Spare", "10.0.0.3", 2));
            Assert.True(TestMenu.Eventually(() => network.NetworkAdapters?.ContainsKey("eth2") == true));
            Assert.Equal(new[] { "eth0", "eth2" }, network.NetworkAdapters.Keys);
            Assert.NotNull(network.NetworkAdapters["eth2"].ConnectionStatus);
        }
    }
}
