using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.SyncCardInterface;
using PRIRORA.SyncCardServer;
using PRIRORA.UtilsLib;
using Xunit;

namespace SyncCardServer.Tests
{
    // The manager is the program's singleton, so each test uses a surface of its own.
    public class SyncCardServerTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        private static SurfaceId Surface(int index) => new SurfaceId(ConnectivityMode.Online, index);

        private static SyncCardServiceManager Manager => Singleton<SyncCardServiceManager>.Instance;

        [Fact]
        public void CardInputReachingTheServiceIsRaisedByThatSurfacesHandlerOnly()
        {
            var handler = (SyncCardSubscriberHandler)Manager.AddSyncCardHandler(Surface(1));
            var midi = new BlockingCollection<RawMidiDataEventArgs>();
            var timecode = new BlockingCollection<TimecodeDataEventArgs>();
            handler.RawMidiDataArrived += (s, e) => midi.Add(e);
            handler.TimecodeDataArrived += (s, e) => timecode.Add(e);
            var service = new SyncCardService();

            var sentMidi = new RawMidiDataEventArgs { RawMidiData = new byte[] { 0xF1, 0x21 } };
            service.RawMidiDataArrived((short)Surface(99), sentMidi);
            service.RawMidiDataArrived((short)Surface(1), sentMidi);
            var sentTimecode = new TimecodeDataEventArgs { FrameRate = CFrameRate.DefaultFrameRate, Timecode = new Timecode(CFrameRate.DefaultFrameRate, 10, 0, 0, 1) };
            service.TimecodeDataArrived((short)Surface(1), sentTimecode);
            service.SyncCardDetected((short)Surface(1));

            Assert.True(midi.TryTake(out var gotMidi, Wait));
            Assert.Same(sentMidi, gotMidi);
            Assert.True(timecode.TryTake(out var gotTimecode, Wait));
            Assert.Same(sentTimecode, gotTimecode);
            Assert.True(handler.SyncCardIsDetected);
            Assert.False(midi.TryTake(out _, TimeSpan.FromMilliseconds(300)));
        }

        [Fact]
        public void ASubscriberIsSentTheLastValidValuesWhenItSubscribes()
        {
            var handler = Manager.AddSyncCardHandler(Surface(2));
            Assert.False(handler.SendFrameRate(eFrameRate.e30DFFPS));   // no subscriber yet: kept for the resend
            Assert.False(handler.SendTimecodeSource(TimecodeSourceNames.Midi | TimecodeSourceNames.Reader));   // one source at a time
            Assert.False(handler.SendTimecodeSource(TimecodeSourceNames.NotSet));

            var host = new ServiceHost(typeof(SyncCardService));
            string address = "net.tcp://127.0.0.1:" + FreePort() + "/SyncCard";
            host.AddServiceEndpoint(typeof(ISyncCardService), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            var card = new Card();
            var factory = new DuplexChannelFactory<ISyncCardService>(new InstanceContext(card), new NetTcpBinding(SecurityMode.None), address);
            try
            {
                factory.CreateChannel().Subscribe((short)Surface(2));

                // The timecode source would come first, had the rejected one been kept.
                Assert.True(card.Received.TryTake(out object resent, Wait));
                Assert.Equal(eFrameRate.e30DFFPS, resent);
            }
            finally
            {
                factory.Abort();
                host.Abort();
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, UseSynchronizationContext = false)]
        private class Card : KeepAliveService, ISyncCardServiceCallback
        {
            public readonly BlockingCollection<object> Received = new BlockingCollection<object>();

            public int SyncCardServiceCallbackVersion() => 1;
            public bool SendMidiMessage(MidiMessage midiMessage) => Add(midiMessage);
            public bool SendGpiOutputStates(GpioCollection gpiOutputStates) => Add(gpiOutputStates);
            public bool SendFrameRate(eFrameRate requestedFrameRate) => Add(requestedFrameRate);
            public bool SendTimecodeSource(TimecodeSourceNames timecodeSource) => Add(timecodeSource);

            private bool Add(object value)
            {
                Received.Add(value);
                return true;
            }
        }
    }
}
