using System.Linq;
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.WelveZo.Implementation.Messaging;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.WelveZo.Ownership;
using Xunit;
using Result = PRIRORA.WelveZo.Implementation.Operations.Result;

namespace PRIRORA.WelveZo.Implementation.Tests
{
    /// <summary>Payloads composed for a device, read back by the decoder that MessageHandler publishes from.</summary>
    public class MessagingTests
    {
        static readonly CommsContract Contract = CommsContract.BuildWithHighestSupportedProtocolVersion(new Version(1, 0));
        static byte devices;

        static DeviceId NewDevice() => new DeviceId(new byte[] { 0, 0, 0, 0, 0, 0, 0x55, ++devices });

        static Instruction Decode(DeviceId device, MessagePayload payload) =>
            global::WelveZo.Implementation.InstructionDecoder.ExtractDrive.RegisterAddin(payload, device, ChannelType.Control, ChannelDirection.RX);

        static MessagePayload[] Compose<TOperation>(Arguments arguments, bool control = true) where TOperation : Operation
        {
            OperationContainer.Instance.TryGetOperation(typeof(TOperation), out var operation);
            return MessageComposer.Instance.ComposeMessagePayloads(operation, arguments, control).ToArray();
        }

        static Arguments Args(Result result, CommsContract contract, params ParameterStateCollection[] states) =>
            new Arguments(result, states) { CommsContract = contract };

        static ParameterStateCollection Channels(ParameterId id, int count, System.Func<uint, object> value) =>
            new ParameterStateCollection(id, Enumerable.Range(0, count).Select(c => new ParameterChannelData((uint)c, value((uint)c))));

        static ParameterData[] StatesOf(Instruction instruction, ParameterId id) =>
            instruction.OperationArguments.ParameterStates.Where(s => s.ParameterId == id).SelectMany(s => s.States).ToArray();

        [Fact]
        public void SetParametersTravelThroughTheirCodecs()
        {
            var arguments = Args(Result.Set, Contract,
                new ParameterStateCollection(ParameterId.AdcClip, new[] { new ParameterChannelData(0u, true), new ParameterChannelData(3u, false) }),
                new ParameterStateCollection(ParameterId.MicGain, new[] { new ParameterChannelData(1u, -12.5f) }),
                new ParameterStateCollection(ParameterId.AnalogueInputMode, new[] { new ParameterChannelData(2u, AnalogueInputMode.Line) }),
                new ParameterStateCollection(ParameterId.OperatingLevel, new[] { new ParameterData(-2) }),
                new ParameterStateCollection(ParameterId.FanSpeed, new[] { new ParameterChannelData(1u, 1200u) }),
                new ParameterStateCollection(ParameterId.SerialData, new[] { new ParameterData(new byte[] { 1, 2, 255 }) }));

            var payloads = Compose<SetParameterOperation>(arguments);

            var decoded = Decode(NewDevice(), Assert.Single(payloads));
            Assert.Equal(Result.Set, decoded.OperationArguments.Result);
            Assert.Equal(Contract, decoded.OperationArguments.CommsContract);
            var clips = StatesOf(decoded, ParameterId.AdcClip).Cast<ParameterChannelData>();
            Assert.Equal(new uint?[] { 0, 3 }, clips.Select(d => d.Channel));
            Assert.Equal(new object[] { true, false }, clips.Select(d => d.State));
            Assert.Equal(-12.5f, StatesOf(decoded, ParameterId.MicGain).Single().State);
            Assert.Equal(AnalogueInputMode.Line, StatesOf(decoded, ParameterId.AnalogueInputMode).Single().State);
            Assert.Equal(-2, StatesOf(decoded, ParameterId.OperatingLevel).Single().State);
            Assert.Equal(1200u, StatesOf(decoded, ParameterId.FanSpeed).Single().State);
            Assert.Equal(new byte[] { 1, 2, 255 }, StatesOf(decoded, ParameterId.SerialData).Single().State);
        }

        [Fact]
        public void OwnerIsAddressedByItsOwnershipDomain()
        {
            var domain = new Domain(DomainId.AnalogueInputChannel, 4, 1);
            var owner = new Owner(new OwnerId(0x0000000100000002UL), new OwnerName("Desk A"), 3);
            var arguments = Args(Result.Set, Contract, new ParameterStateCollection(ParameterId.Owner, new[] { new OwnershipDomainData(domain, owner) }));

            var decoded = Decode(NewDevice(), Compose<SetParameterOperation>(arguments).Single());

            var state = Assert.IsType<OwnershipDomainData>(StatesOf(decoded, ParameterId.Owner).Single());
            Assert.Equal(domain, state.Domain);
            Assert.Equal(owner, state.State);
        }

        [Fact]
        public void BulkStatusRequestIsOneMessageWithoutData()
        {
            var arguments = new Arguments(Result.Get, ParameterId.BulkStatus) { CommsContract = Contract };

            var payload = Assert.Single(Compose<RequestParameterOperation>(arguments));

            // Message header (6 words) and one parameter header (id, size 0, checksum 0).
            Assert.Equal(9 * 4, payload.Length);
            var decoded = Decode(NewDevice(), payload);
            Assert.Equal(Result.Get, decoded.OperationArguments.Result);
            Assert.Equal(ParameterId.BulkStatus, Assert.Single(decoded.OperationArguments.ParameterStates).ParameterId);
        }

        [Fact]
        public void SetTooLargeForOnePayloadGoesInMessagesThatEachDecode()
        {
            var arguments = Args(Result.Set, Contract, Channels(ParameterId.GpoState, 200, c => c % 2 == 0));

            var payloads = Compose<SetParameterOperation>(arguments);

            Assert.Equal(2, payloads.Length);
            Assert.All(payloads, p => Assert.True(p.Length <= MessagePayload.MaxControlSizeBytes));
            var device = NewDevice();
            var states = payloads.SelectMany(p => StatesOf(Decode(device, p), ParameterId.GpoState)).Cast<ParameterChannelData>().ToArray();
            Assert.Equal(Enumerable.Range(0, 200).Select(c => (uint?)c), states.Select(s => s.Channel));
            Assert.Equal(Enumerable.Range(0, 200).Select(c => (object)(c % 2 == 0)), states.Select(s => s.State));
        }

        [Fact]
        public void UpdateTooLargeForOnePayloadGoesInPartsThatTheReceiverJoins()
        {
            var states = new ParameterStateCollection(ParameterId.AdcClip,
                Enumerable.Range(0, 300).Select(c => new ParameterChannelData(c == 7 ? ResultCode.BadChannel : ResultCode.Success, (uint)c, true)));
            var arguments = Args(Result.Update, Contract, states);

            var parts = Compose<UpdateParameterOperation>(arguments, control: false);

            Assert.Equal(3, parts.Length);
            var device = NewDevice();
            Assert.Null(Decode(device, parts[0]));
            Assert.Null(Decode(device, parts[2]));
            var decoded = Decode(device, parts[1]);
            Assert.Equal(Result.Update, decoded.OperationArguments.Result);
            var received = StatesOf(decoded, ParameterId.AdcClip);
            Assert.Equal(300, received.Length);
            Assert.Equal(ResultCode.BadChannel, received[7].ResultCode);
            Assert.Equal(ResultCode.Success, received[8].ResultCode);
        }

        [Fact]
        public void InitialProtocolCarriesNoDeviceContractButAParameterVersion()
        {
            var contract = CommsContract.BuildWithLowestSupportedProtocolVersion(Version.None);
            var arguments = Args(Result.Set, contract, new ParameterStateCollection(ParameterId.DeviceProtect, new[] { new ParameterData(true) }));

            var payload = Compose<SetParameterOperation>(arguments).Single();

            // Message header (5 words), parameter header (id, version, size, checksum), value.
            Assert.Equal(10 * 4, payload.Length);
            var decoded = Decode(NewDevice(), payload);
            Assert.Equal(contract, decoded.OperationArguments.CommsContract);
            Assert.Equal(true, StatesOf(decoded, ParameterId.DeviceProtect).Single().State);
        }

        [Fact]
        public void ReceiverRefusesCorruptDataAndUnknownProtocols()
        {
            var arguments = Args(Result.Set, Contract, new ParameterStateCollection(ParameterId.MicGain, new[] { new ParameterChannelData(1u, 3f) }));
            var payload = Compose<SetParameterOperation>(arguments).Single();
            payload.Data[payload.Length - 1] ^= 1;
            Assert.Equal(Result.BadChecksum, Decode(NewDevice(), payload).OperationArguments.Result);

            var future = new CommsContract(new Version(2, 0), new Version(1, 0));
            payload = Compose<SetParameterOperation>(Args(Result.Set, future, new ParameterStateCollection(ParameterId.MicGain, new[] { new ParameterChannelData(1u, 3f) }))).Single();
            Assert.Equal(Result.UnsupportedProtocolVersion, Decode(NewDevice(), payload).OperationArguments.Result);
        }
    }
}
