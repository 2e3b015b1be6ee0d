using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.ApplicationViewControllerArgs;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.OSC;
using Xunit;

namespace NetworkTypes.Tests
{
    // Messages travel as their base type; the [ProtoInclude] lists must bring back the sent subtype.
    public class WireTests
    {
        static T RoundTrip<T>(T value)
        {
            using (var stream = new MemoryStream())
            {
                Serializer.Serialize(stream, value);
                stream.Position = 0;
                return Serializer.Deserialize<T>(stream);
            }
        }

        [Fact]
        public void PrepareSubtypeTravelsUnderAssignerArgs()
        {
            var sent = new RealPrepareEventArgs { TravelMax = 10, Legends = new[] { "Gain", "Gn" }, SurfaceId = 3,
                                                  TouchedBy = new HashSet<short> { 2 } };
            var got = Assert.IsType<RealPrepareEventArgs>(RoundTrip<AssignerArgs>(sent));
            Assert.Equal(10, got.TravelMax);
            Assert.Equal(new[] { "Gain", "Gn" }, got.Legends);
            Assert.Equal(3, got.SurfaceId);
            Assert.True(got.IsTouched);
            Assert.True(double.IsNaN(got.AccelerateBelow)); // unset threshold stays "none"
        }

        // Protobuf leaves zero and false off the wire (and a member without a ProtoMember), so the receiver would keep its own default.
        [Fact]
        public void ZeroAndFalseSettingsArriveAsSent()
        {
            var prepare = Assert.IsType<RealPrepareEventArgs>(RoundTrip<AssignerArgs>(new RealPrepareEventArgs { TravelMultiplier = 0 }));
            Assert.Equal(0, prepare.TravelMultiplier);
            Assert.False(RoundTrip(new OscDeviceData("desk", "127.0.0.1", 9000, 9001, false, true, null, default(OscDeviceType), 1)).EchoParametersToDevice);
            var input = Assert.IsType<MatrixInputValueEventArgs>(RoundTrip<ValueEventArgs>(new MatrixInputValueEventArgs(AssignerRegularity.Aux, 2, 7)));
            Assert.Equal(AssignerRegularity.Aux, input.Regularity);
        }

        // A compute with no functions arrives with a null list: protobuf writes no empty list.
        [Fact]
        public void ReceivedLoadWithAnIdleComputeClones()
        {
            var got = RoundTrip(new LoadData { Computes = { new ComputeData { ComputeName = "dsp", Funcs = new List<FuncData>() } } });
            Assert.Equal("dsp", ((LoadData)got.Clone()).GetComputeData("dsp").ComputeName);
        }

        [Fact]
        public void EnumPrepareTravelsAsItsClosedType()
        {
            Assert.IsType<EnumPrepareEventArgs<SampleRate>>(RoundTrip<PrepareEventArgs>(new EnumPrepareEventArgs<SampleRate>()));
        }

        [Fact]
        public void NestedValueSubtypeKeepsEveryLevel()
        {
            var got = Assert.IsType<SetEventNameValueEventArgs>(RoundTrip<ValueEventArgs>(new SetEventNameValueEventArgs(7, "Go")));
            Assert.Equal(7, got.UniqueId);
            Assert.Equal("Go", got.Name);
        }

        [Fact]
        public void ProgrammaticInputMarkTravels()
        {
            var sent = new ApplicationViewDisplayValueEventArgs(5, default(ScreenViewMenuRootItem), ScreenID.NotDefined, true);
            var got = Assert.IsType<ApplicationViewDisplayValueEventArgs>(RoundTrip<ValueEventArgs>(sent));
            Assert.True(got.IsProgrammaticInput);
            Assert.True(got.IsVisible);
            Assert.False(new TextValueEventArgs("x").IsProgrammaticInput);
        }

        [Fact]
        public void ConnectionDataTravelsUnderEndpoint()
        {
            var sent = new ServerConnectionData(ComponentType.NativeFrontPanel, "desk") { ControlSoftwareVersion = "2.1", IsLocal = true };
            var got = Assert.IsType<ServerConnectionData>(RoundTrip<EndpointConnectionData>(sent));
            Assert.Equal(ComponentType.NativeFrontPanel, got.EndpointType);
            Assert.Equal("desk", got.EndpointMachineName);
            Assert.Equal("2.1", got.ControlSoftwareVersion);
            Assert.True(got.IsLocal);
        }

        [Fact]
        public void StatusMessageTravelsUnderMsgEventArgs()
        {
            var got = Assert.IsType<WarningMsgEventArgs>(RoundTrip<MsgEventArgs>(new WarningMsgEventArgs("hot")));
            Assert.Equal("hot", got.Message);
        }
    }
}
