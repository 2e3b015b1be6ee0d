using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Domains.Slots;
using PRIRORA.IONet.Groups;
using PRIRORA.IONet.Labelling;
using PRIRORA.IONet.Logicals;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.IONet.Tagging;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.IONet.ViewModels.Logicals;
using PRIRORA.IONet.ViewModels.Remotes;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;
using Xunit;
using Imports = PRIRORA.IONet.ViewModels.Imports;

namespace IONet.ViewModels.Tests
{
    /// <summary>
    /// The IONet view models as a menu joins them: IONet's client components stored in the imports (the query service
    /// and logicals factory of a server in this process, the client's caches over them) and the WPF application on a UI
    /// thread of its own whose dispatcher runs what the view models hand to it.
    /// </summary>
    public class IONetViewModelsTests
    {
        private static readonly QueryServer Server = new QueryServer();
        private static readonly List<LogicalDevice> Created = new List<LogicalDevice>();

        static IONetViewModelsTests()
        {
            var started = new ManualResetEvent(false);
            new Thread(() =>
            {
                // Mono's application takes the dispatcher of its thread only once the thread has one.
                Assert.NotNull(Dispatcher.CurrentDispatcher);
                new System.Windows.Application();
                started.Set();
                Dispatcher.Run();
            }) { IsBackground = true }.Start();
            started.WaitOne();

            var queries = new LocalAccessor<INetQueryService>(Server);
            var callback = new NetQueryServiceCallback();
            var tags = new GlobalTagsCache(queries, callback);
            var components = new Container();
            components.Register<IAccessesService<INetQueryService>>(queries);
            components.Register<IAccessesService<ILogicalsFactoryService>>(new LocalAccessor<ILogicalsFactoryService>(new LogicalsFactory()));
            components.Register(callback);
            components.Register(tags);
            components.Register(new DomainsCache(queries, callback, tags));
            Imports.Instance.StoreComponents(components);
            // The menu hands the assigner control view models its surface (none here).
            PRIRORA.UIFramework.Assigner.AssignerControlViewModel.SetSurfaceIdProvider(new NoSurface());
        }

        private static void Until(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "not in time");
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void AppliedTagFilterQueriesItsLogicalDevicesAndUndoGoesBackToIt()
        {
            var context = new TaggingContextViewModel();
            Until(() => context.MasterTagList.Count == 2);
            var query = new LogicalDevicesQueryViewModel(context) { IoStyleFilter = IoStyle.Input };
            var filter = query.TagsFilter;
            var drums = context.MasterTagList.Single(tag => tag.Value == "Drums");
            Assert.Equal("[] matching Input", Server.LastQuery);

            Assert.True(filter.CurrentTags.AddTag(drums));
            Assert.True(filter.HasPendingChanges);
            filter.Apply();
            Assert.False(filter.HasPendingChanges);
            Assert.Equal("[Drums] matching Input", Server.LastQuery);

            // Untagged asks for the logical devices with no global tag; the picked tags stay picked.
            filter.Untagged = true;
            filter.Apply();
            Assert.Equal("untagged matching Input", Server.LastQuery);

            filter.Untagged = false;
            filter.CurrentTags.ClearTags();
            Assert.True(filter.HasPendingChanges);
            filter.Undo();
            Assert.True(filter.Untagged);
            Assert.Equal(new[] { drums }, filter.CurrentTags.Tags);
            Assert.False(filter.HasPendingChanges);
        }

        [Fact]
        public void BuilderMakesAStereoDeviceOfEachPairOfAudioInputsAndNoneOfAnOddCount()
        {
            var slot = new Slot(new SubHost(new Host("Stagebox", new DeviceID("SB-1"), new Classification("Stagebox")), 1, "Card"), 1, "Inputs", Arrangement.Full);
            DomainViewModel Input(int number, Signals signals) => new DomainViewModel(new Io(slot, (ushort)number, IoStyle.Input, "In " + number, signals, 1));
            var stereo = new FormatId("Stereo", 2);
            var builder = new LogicalDevicesBuilderViewModel();
            builder.SetFormat(stereo);
            var made = new List<CreatedLogicalDeviceEventArgs>();
            builder.CreatedLogicalDevice += (sender, e) => made.Add(e);

            var inputs = Enumerable.Range(1, 3).Select(n => Input(n, Signals.Audio)).ToList();
            Assert.Equal(3, builder.AddDomains(inputs).Length);
            // While audio is being built, domains of other signals are refused.
            Assert.Empty(builder.AddDomains(new[] { Input(9, Signals.Gpi) }));
            // Three inputs make no stereo device: nothing is asked of the server and they stay picked.
            Assert.Null(builder.RequestCreateLogicalDevicesAsync());
            Assert.Equal(3, builder.InputGroups.Single().Domains.Count);

            inputs.Add(Input(4, Signals.Audio));
            builder.AddDomains(inputs.Skip(3));
            builder.RequestCreateLogicalDevicesAsync().Wait();
            Assert.Equal(new[] { "Logical 1", "Logical 2" }, made.Select(e => e.Device.Name));
            Assert.Equal(made.Select(e => e.Device), Created);
            var sets = made.Select(e => e.Device.OrderedAddressSets.Single()).ToArray();
            Assert.Equal(inputs.Select(input => input.Domain.Address), sets.SelectMany(set => set.Addresses.Values));
            Assert.All(sets, set => Assert.Equal(stereo, set.FormatId));
            Assert.Empty(builder.InputGroups);
            Assert.Equal(Signals.None, LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignals);
        }

        [Fact]
        public void ClosedBuilderWithPickedDomainsLeavesNoSignalsLocked()
        {
            var slot = new Slot(new SubHost(new Host("Stagebox", new DeviceID("SB-3"), new Classification("Stagebox")), 1, "Card"), 1, "Inputs", Arrangement.Full);
            var builder = new LogicalDevicesBuilderViewModel();
            Assert.Single(builder.AddDomains(new[] { new DomainViewModel(new Io(slot, 1, IoStyle.Input, "In 1", Signals.Gpi, 1)) }));

            builder.Dispose();

            Assert.Equal(Signals.None, LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignals);
        }

        [Fact]
        public void LogicalDeviceTakesItsFormatAndStyleFromItsAudioInputNotFromAnAudioOutputBeforeIt()
        {
            var slot = new Slot(new SubHost(new Host("Talkback", new DeviceID("TB-1"), new Classification("Stagebox")), 1, "Card"), 1, "IO", Arrangement.Full);
            var output = new Io(slot, 1, IoStyle.Output, "Out 1", Signals.Audio, 1);
            var input = new Io(slot, 2, IoStyle.Input, "In 1", Signals.Audio, 1);
            NetManager.Instance.Domains.Register(slot.Parent.Parent, slot.Parent, slot, output, input);
            OrderedAddressSet Set(Domain domain, string format) =>
                new OrderedAddressSet(new Dictionary<ushort, Domain> { { 0, domain } }) { FormatId = new FormatId(format, 1) };

            // The server makes the logical device (an output set, then an input set); the menu shows it.
            var logical = NetManager.Instance.LogicalDevicesRegistry.RegisterLogicalDevice(
                new LogicalDevice("Talkback", new[] { Set(output, "Line"), Set(input, "Mic") }, default(HostID)));
            var device = LogicalsImportsExtensions.CreateLogicalDeviceViewModel(logical);

            Assert.Equal(("Mic", IoStyle.Input), (device.AudioFormat, device.IoStyle));
        }

        [Fact]
        public void RemoteDeviceCountsTheConnectedChannelsOfItsAudioAndAesSubHosts()
        {
            var host = new Host("Stagebox", new DeviceID("SB-2"), new Classification("Stagebox"));
            void Channel(string subHostName, IoStyle style, params bool[] connected)
            {
                var subHost = host.SubDomains.OfType<SubHost>().FirstOrDefault(s => s.Name == subHostName)
                              ?? new SubHost(host, (ushort)(host.SubDomains.Count() + 1), subHostName);
                var slotName = style == IoStyle.Input ? "Inputs" : "Outputs";
                var slot = subHost.SubDomains.OfType<Slot>().FirstOrDefault(s => s.Name == slotName)
                           ?? new Slot(subHost, (ushort)(subHost.SubDomains.Count() + 1), slotName, Arrangement.Full);
                var io = new Io(slot, (ushort)(slot.SubDomains.Count() + 1), style, "Channel", Signals.Audio, 1);
                for (var i = 0; i < connected.Length; i++)
                    new Component(io, (ushort)(i + 1), "Leg " + (i + 1), Signals.Audio, 1) { IsConnected = connected[i] };
            }

            Channel("Audio", IoStyle.Input, true);
            Channel("Audio", IoStyle.Input, false);
            Channel("Audio", IoStyle.Output, true);
            Channel("AES", IoStyle.Input, true, false);
            Channel("AES", IoStyle.Output, true, true);
            // Analogue counts only where there is no Audio; Dante is no sub host the list shows.
            Channel("Analogue", IoStyle.Input, true);
            Channel("Dante", IoStyle.Input, true);
            var device = new RemoteDeviceViewModel(host);

            Assert.Equal(new[] { "Audio", "AES", "Analogue" }, device.Inputs.Select(io => io.Name));
            Assert.Equal(new[] { "Audio", "AES" }, device.Outputs.Select(io => io.Name));
            Assert.Equal(2, device.Capabilities.NumInputs);
            Assert.Equal(3, device.Capabilities.NumOutputs);
        }

        [Fact]
        public void TagsShowTopLevelTagsFirstEachByNameAndSyncTakesTheServersOrder()
        {
            TagViewModel Tag(int uid, string name, bool topLevel) => TagViewModel.FromTag(new GlobalTag(uid, name, topLevel));
            var a = Tag(101, "a", false);
            var b = Tag(102, "b", false);
            var y = Tag(103, "Y", true);
            var z = Tag(104, "Z", true);

            Assert.Equal(new[] { y, z, a, b }, new[] { b, z, a, y }.InDisplayOrder());
            var list = new List<TagViewModel> { z, b };
            list.InsertInDisplayOrder(new[] { a, y });
            Assert.Equal(new[] { y, z, a, b }, list);

            var shown = new ObservableCollection<TagViewModel> { a, b, z };
            shown.Sync(new[] { z, y, a });
            Assert.Equal(new[] { z, y, a }, shown);
        }

        /// <summary>The query service of a server with global tags and no logical devices; it notes what it is asked for.</summary>
        private sealed class QueryServer : INetQueryService
        {
            private readonly GlobalTag[] tags = { new GlobalTag(1, "Drums", true), new GlobalTag(2, "Vocals") };

            public string LastQuery;

            public GlobalTag[] GetGlobalTags() => tags;

            public Address[] GetLogicals(string[] tagNames, bool inverse, IoStyle ioStyle)
            {
                LastQuery = (tagNames == null ? "untagged" : "[" + string.Join(",", tagNames) + "]") + (inverse ? " others " : " matching ") + ioStyle;
                return new Address[0];
            }

            public int QueriesDomainsVersion() => 1;
            public DomainSerializationContainer GetDomainByAddress(Address address) => null;
            public HostID[] GetHostIdsInGroup(string groupName) => new HostID[0];
            public GroupingID GetHostGroupingId(HostID hostId) => GroupingID.None;
            public HostID GetLocalHostId() => new HostID(1);
            public SubHostIdProvider GetSubHostIdProvider(string name) => throw new NotSupportedException();
            public int QueriesTagsVersion() => 1;
            public int QueriesLabelAssociationsVersion() => 1;
            public LabelAssociation[] GetLabelAssociations() => new LabelAssociation[0];
            public int QueriesLogicalsVersion() => 1;
            public int NetQueryServiceVersion() => 1;
            public void SubscribeCallback() { }
            public void UnsubscribeCallback() { }
            public void OneWayKeepAlive(string message) { }
        }

        private sealed class NoSurface : PRIRORA.UIFramework.Assigner.IProvidesSurfaceId
        {
            public event EventHandler SurfaceIdChanged { add { } remove { } }
            public SurfaceId? GetSurfaceId() => null;
        }

        /// <summary>The logicals factory of the server: it takes each device and gives its slot on the server's host.</summary>
        private sealed class LogicalsFactory : ILogicalsFactoryService
        {
            public Address CreateLogical(LogicalDevice logicalDevice)
            {
                lock (Created)
                {
                    Created.Add(logicalDevice);
                    return new Address(new HostID(1)).CreateNested((ushort)Created.Count);
                }
            }

            public int LogicalsFactoryServiceVersion() => 1;
            public bool ReplaceLogicalComponentAlias(Address logicalAddress, Address newComponentAddress) => throw new NotSupportedException();
            public bool DestroyLogical(Address logicalAddress) => throw new NotSupportedException();
            public void OneWayKeepAlive(string message) { }
        }

        /// <summary>Reaches a service in this process, as a connected client reaches it.</summary>
        private sealed class LocalAccessor<TService> : IAccessesService<TService> where TService : class
        {
            private readonly TService service;

            public LocalAccessor(TService service) => this.service = service;

            public bool AccessService(Action<TService> action) { action(service); return true; }
            public TResult AccessService<TResult>(Func<TService, TResult> func) => func(service);
        }
    }
}
