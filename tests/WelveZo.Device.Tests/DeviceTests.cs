using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using DanteApi;
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.WelveZo.Device.TxBuffering;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Ownership;
using Xunit;
using Client = PRIRORA.DanteDotNet.ConMon.Client;
using Result = PRIRORA.WelveZo.Implementation.Operations.Result;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.WelveZo.Device.Tests
{
    /// <summary>A mic gain on one channel, as the program's device drivers derive their components; it records what reaches it.</summary>
    class Gain : PriroraConMonDeviceComponent
    {
        public readonly List<Tuple<object, bool>> Received = new List<Tuple<object, bool>>();
        public Gain Peer;
        public int? PeerThreadWhenReceived;

        public Gain(ParameterId id = ParameterId.MicGain) : base(new ComponentId(id, 1), new VersionedActionHistory(new ISpecifiesVersionedAction[0])) { }

        protected override bool HandleLastReceivedStateChanged(object state, bool fromBulkStatus)
        {
            Received.Add(Tuple.Create(state, fromBulkStatus));
            PeerThreadWhenReceived = Peer?.ReceivedStateDependencyThreadId;
            return true;
        }
    }

    /// <summary>The program's hosts export such requesters (a console that edits many parameters at once).</summary>
    [Export(typeof(IRequestsGlobalPriroraConMonTxBuffering))]
    public class Requester : IRequestsGlobalPriroraConMonTxBuffering
    {
        bool state;
        public bool RequestedState { get => state; set { state = value; RequestedStateChanged?.Invoke(this, EventArgs.Empty); } }
        public event EventHandler RequestedStateChanged;
    }

    class OfflineChangesAllowed : ISpecifiesDevicesBehaviour
    {
        public bool AllowsOfflineChanges => true;
    }

    class NoAdapterConfiguration : IProvidesNetworkAdapterConfiguration
    {
        public IEnumerable<ConfigurationMode> GetConfigurationModes() => new ConfigurationMode[0];
        public event EventHandler SpecificationBecameReady { add { } remove { } }
        public bool SpecificationIsReady => false;
        public PerNetworkResources<string> GetSpecifiedNetworkAdapterNames() => null;
    }

    /// <summary>
    /// Devices built by the program's gateway on its ConMon client. The client is left unconnected, so what the
    /// devices send stays queued on it; what the devices report is handed to the vendor handler as the client does.
    /// </summary>
    public class DeviceTests
    {
        static readonly PriroraConMonMessagingGateway Gateway = new PriroraConMonMessagingGateway();
        static readonly Version DeviceContract = new Version(1, 0);
        static readonly CommsContract Agreed = CommsContract.BuildWithHighestSupportedProtocolVersion(DeviceContract);
        static byte nextId;

        static DeviceTests()
        {
            DevicesBehaviourSpecifier.Instance.RegisterSpecifier(new OfflineChangesAllowed());
        }

        static Client client => DanteAPI.ConMonClient;

        static PriroraConMonDevice Build(Gain gain, bool online = true, Gain peer = null)
        {
            var id = new byte[] { 0, 0, 0, 0, 0, 0, 0x52, ++nextId };
            var device = (PriroraConMonDevice)Gateway.BuildOnlineDevice(new DeviceId(id),
                new PriroraDeviceConstructionArguments("Stagebox-" + nextId, client, new HashSet<Version> { DeviceContract }));
            var components = new Dictionary<ComponentId, PriroraConMonDeviceComponent> { { gain.Id, gain } };
            if (peer != null) components.Add(peer.Id, peer);
            device.Compose(components);
            device.IsOnline = online;
            return device;
        }

        /// <summary>
        /// The device's reply, composed as the device does and handed to the vendor handler. A bulk status goes last:
        /// parameters after it take the shorter headers of a bulk status response, which the composer does not write.
        /// </summary>
        static void Report(PriroraConMonDevice device, CommsContract contract, params ParameterStateCollection[] states)
        {
            OperationContainer.Instance.TryGetOperation(typeof(UpdateParameterOperation), out var operation);
            var body = MessageComposer.Instance.ComposeMessagePayloads(operation, new Arguments(Result.Update, states) { CommsContract = contract }, true).Single().Data;
            Receive(body, byte.Parse(device.Name.Split('-')[1]));
        }

        /// <summary>A control message from a device, as the ConMon client hands it to the vendor handler.</summary>
        static unsafe void Receive(byte[] body, byte idByte)
        {
            var head = new byte[] { 83, 83, 76, 0, 0, 0, 0, 0 }.Concat(new byte[] { 0, 0, 0, 0, 0, 0, 0x52, idByte })
                .Concat(BitConverter.GetBytes((ushort)0)).Concat(BitConverter.GetBytes((ushort)body.Length)).ToArray();
            fixed (byte* h = head)
            fixed (byte* b = body)
            {
                var message = typeof(RxMessage).GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).Single().Invoke(new object[] { new IntPtr(h), new IntPtr(b) });
                typeof(MessageHandler).GetMethod("HandleControlMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MessageHandler.Instance, new[] { message });
            }
        }

        /// <summary>A sent message read back by the vendor handler (from an id no device has, so no device takes it).</summary>
        static Arguments Decode(TxMessage message)
        {
            Instruction decoded = null;
            EventHandler<InstructionEventArgs> take = (s, e) => decoded = e.Instruction;
            MessageHandler.Instance.ReceivedInstruction += take;
            try { Receive(message.Payload.Data, 0); }
            finally { MessageHandler.Instance.ReceivedInstruction -= take; }
            return decoded.OperationArguments;
        }

        static ParameterStateCollection BulkStatus => new ParameterStateCollection(ParameterId.BulkStatus, new ParameterData[0]);

        static ParameterStateCollection MicGain(float value) => new ParameterStateCollection(ParameterId.MicGain, new[] { new ParameterChannelData(1u, value) });

        /// <summary>The messages to the device queued on the ConMon client, read back by the vendor decoder.</summary>
        static Arguments[] Sent(PriroraConMonDevice device)
        {
            var queue = (IEnumerable)typeof(Client).GetField("workQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            return queue.Cast<object>()
                .Select(entry => ((Delegate)entry.GetType().GetProperty("Action").GetValue(entry)).Target)
                .Select(closure => closure.GetType().GetFields().Select(f => f.GetValue(closure)).OfType<TxMessageRequest>().Single().Message)
                .Where(m => m.DestinationDeviceName == device.Name)
                .Select(Decode)
                .ToArray();
        }

        static object[] GainsSent(PriroraConMonDevice device, Result result = Result.Set) =>
            Sent(device).Where(a => a.Result == result).SelectMany(a => a.ParameterStates).SelectMany(s => s.States).Select(s => s.State).ToArray();

        static bool Until(Func<bool> condition, int ms = 5000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > ms) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        [Fact]
        public void GoingOnline_RequestsTheBulkStatus_OverConMon()
        {
            var device = Build(new Gain());

            // The request waits a random 1.5 to 6 s so that devices found together do not all ask at once.
            Assert.True(Until(() => Sent(device).Any(), 8000));
            var request = Sent(device).First();
            Assert.Equal(Result.Get, request.Result);
            Assert.Equal(ParameterId.BulkStatus, request.ParameterStates.Single().ParameterId);
            Assert.Equal(CommsContract.BuildWithLowestSupportedProtocolVersion(DeviceContract).ProtocolVersion, request.CommsContract.ProtocolVersion);
        }

        [Fact]
        public void BulkStatus_AgreesTheContract_ValidatesTheState_AndReachesTheComponents()
        {
            var gain = new Gain();
            var device = Build(gain);

            Report(device, Agreed, MicGain(-12.5f), BulkStatus);

            Assert.Equal(AgreementStatus.Agreed, device.CommsContractNegotiator.AgreementStatus);
            Assert.True(device.State.IsValid);
            Assert.True(gain.IsContractuallyValid);
            Assert.Equal(Tuple.Create((object)-12.5f, true), gain.Received.Single());

            device.IsOnline = false;
            Assert.False(device.State.IsValid);
        }

        [Fact]
        public void StatesReceivedTogether_AreAllAppliedAsReceived_BeforeAnyComponentTakesActivityAgain()
        {
            Gain gain = new Gain(), gpo = new Gain(ParameterId.GpoState);
            gain.Peer = gpo;
            gpo.Peer = gain;
            var device = Build(gain, peer: gpo);

            Report(device, Agreed, MicGain(-12.5f), new ParameterStateCollection(ParameterId.GpoState, new[] { new ParameterChannelData(1u, true) }), BulkStatus);

            Assert.Equal(Thread.CurrentThread.ManagedThreadId, gain.PeerThreadWhenReceived);
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, gpo.PeerThreadWhenReceived);
            Assert.Null(gain.ReceivedStateDependencyThreadId);
            Assert.Null(gpo.ReceivedStateDependencyThreadId);
        }

        [Fact]
        public void AnUnsupportedContract_FailsTheAgreement_AndTheDevicesStatesAreIgnored()
        {
            var gain = new Gain();
            var device = Build(gain);
            var future = Build(new Gain());

            Report(device, new CommsContract(Agreed.ProtocolVersion, new Version(9, 0)), MicGain(-12.5f), BulkStatus);
            Report(future, new CommsContract(new Version(9, 0), DeviceContract), MicGain(-12.5f), BulkStatus);

            Assert.Equal(AgreementStatus.Failed, device.CommsContractNegotiator.AgreementStatus);
            Assert.Equal(AgreementStatus.Failed, future.CommsContractNegotiator.AgreementStatus);
            Assert.False(device.State.IsValid);
            Assert.Empty(gain.Received);
            Assert.Null(((IProvidesCommsContract)device.CommsContractNegotiator).Contract);
        }

        [Fact]
        public void ARequestedState_IsSentAsASetUnderTheAgreedContract_OnceTheStateIsValid()
        {
            var gain = new Gain();
            var device = Build(gain);
            Report(device, Agreed, MicGain(0f), BulkStatus);

            Assert.True(gain.RequestSetState(-6f));

            Assert.True(Until(() => GainsSent(device).Contains(-6f)));
            Assert.Equal(Agreed, Sent(device).First(a => a.Result == Result.Set).CommsContract);
        }

        [Fact]
        public void WhileBuffering_NothingIsSent_UntilTheLastOwnerStops_ButBypassingComponentsGoAtOnce()
        {
            var gain = new Gain();
            var gpo = new Gain(ParameterId.GpoState);
            var device = Build(gain);
            var bypassing = Build(gpo);
            Report(device, Agreed, MicGain(0f), BulkStatus);
            Report(bypassing, Agreed, new ParameterStateCollection(ParameterId.GpoState, new[] { new ParameterChannelData(1u, false) }), BulkStatus);
            object first = new object(), second = new object();

            Assert.True(device.StartBuffering(first));
            Assert.True(device.StartBuffering(second));
            Assert.False(device.StartBuffering(second));
            Assert.True(bypassing.StartBuffering(first));
            gain.RequestSetState(-6f);
            gpo.RequestSetState(true);
            Assert.True(Until(() => GainsSent(bypassing).Contains(true)));
            device.StopBuffering(first);
            Thread.Sleep(300);
            Assert.Empty(GainsSent(device));

            device.StopBuffering(second);
            Assert.True(Until(() => GainsSent(device).Contains(-6f)));
        }

        [Fact]
        public void ARequestMadeOffline_IsKept_AndSentWhenTheDeviceReportsAnotherValue()
        {
            var gain = new Gain();
            var device = Build(gain, online: false);

            Assert.True(gain.RequestSetState(-3f));
            Assert.True(gain.HasOfflineRequestedState);
            device.IsOnline = true;
            Report(device, Agreed, MicGain(0f), BulkStatus);

            Assert.True(Until(() => GainsSent(device).Contains(-3f)));
            // The pushed request stands for the reported value, which the component is not handed.
            Assert.Empty(gain.Received);
        }

        [Fact]
        public void AGlobalBufferingRequest_HoldsEveryDevice_UntilTheLastRequesterWithdraws()
        {
            var device = Build(new Gain());
            var catalog = new AggregateCatalog(new TypeCatalog(typeof(Requester)), new AssemblyCatalog(typeof(PriroraConMonDevice).Assembly));
            var container = new CompositionContainer(catalog);
            container.GetExportedValues<IServerBootstrapComponent>();
            var requester = container.GetExportedValue<IRequestsGlobalPriroraConMonTxBuffering>() as Requester;

            requester.RequestedState = true;
            Assert.True(device.IsBuffering);

            requester.RequestedState = false;
            Assert.False(device.IsBuffering);
        }

        [Fact]
        public void OwnerNames_ResolveToTheOwnerIdOfTheBrowsedDevice()
        {
            NetworkInterfaceManager.NetworkAdapterConfigurationProvider = new NoAdapterConfiguration();
            NetworkInterfaceManager.NetworkAdapterMonitor = new AllIpEnabledNetworkAdapterMonitor();
            DanteAPI.StartBrowsing();
            DanteNetwork.Add(new SimDevice { Name = "Desk-A", DefaultName = "Desk-A", DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0x01, 0x31 } });

            Assert.True(Until(() => OwnershipResolver.Instance.ResolveNameToDevice("Desk-A") != null));
            Assert.Equal(new OwnerId(0x131UL), OwnershipResolver.Instance.Resolve(new OwnerName("Desk-A")));
            Assert.Equal(OwnerId.None, OwnershipResolver.Instance.Resolve(OwnerName.None));
            Assert.Null(OwnershipResolver.Instance.Resolve(new OwnerName("Desk-B")));
        }
    }
}
