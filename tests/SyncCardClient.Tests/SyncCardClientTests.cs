using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading.Tasks;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.SyncCardClient;
using PRIRORA.SyncCardInterface;
using PRIRORA.SyncCardServer;
using PRIRORA.UtilsLib;
using Xunit;

namespace SyncCardClient.Tests
{
    // The client's own connection (SyncCardClientManager) is a duplex session over a named pipe, which Mono's WCF
    // does not build ("Channel type IDuplexSessionChannel is not supported"); the service is reached here over TCP on
    // 127.0.0.1, with the client's callback handler as the program's manager hands it in.
    public class SyncCardClientTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        [Fact]
        public void TheServicesTimecodeSourceAndMidiReachTheCardThroughTheCallbackHandler()
        {
            var surface = new SurfaceId(ConnectivityMode.Online, 1);
            ISyncCard handler = Singleton<SyncCardServiceManager>.Instance.AddSyncCardHandler(surface);
            Assert.False(handler.SendTimecodeSource(TimecodeSourceNames.Reader));   // no subscriber yet: sent when it subscribes

            // Mono's duplex channel does not hand the card's answers back to the service (the calls time out), so the
            // service's calls are not waited for here.
            var binding = new NetTcpBinding(SecurityMode.None) { SendTimeout = TimeSpan.FromSeconds(2) };
            var host = new ServiceHost(typeof(SyncCardService));
            string address = "net.tcp://127.0.0.1:" + FreePort() + "/SyncCard";
            host.AddServiceEndpoint(typeof(ISyncCardService), binding, address);
            host.Open();
            var card = new Card();
            var factory = new DuplexChannelFactory<ISyncCardService>(new InstanceContext(new SyncCardServiceCallbackHandler(card)), binding, address);
            try
            {
                factory.CreateChannel().Subscribe(surface);
                Assert.True(card.Received.TryTake(out object source, Wait));
                Assert.Equal(TimecodeSourceNames.Reader, source);

                Task.Run(() => handler.SendMidiMessage(new MidiMessage(new byte[] { 0xF1, 0x21 })));
                Assert.True(card.Received.TryTake(out object midi, Wait));
                Assert.Equal(new byte[] { 0xF1, 0x21 }, ((MidiMessage)midi).Bytes);
            }
            finally
            {
                factory.Abort();
                host.Abort();
            }
        }

        [Fact]
        public void AnUnsupportedSourceIsNotPassedOnAndACardThatRefusesOrFailsGivesFalse()
        {
            var card = new Card();
            var handler = new SyncCardServiceCallbackHandler(card);

            Assert.False(handler.SendTimecodeSource(TimecodeSourceNames.Midi | TimecodeSourceNames.Reader));
            Assert.Empty(card.Received);
            Assert.True(handler.SendFrameRate(eFrameRate.e25FPS));

            card.Answer = false;
            Assert.False(handler.SendFrameRate(eFrameRate.e25FPS));
            card.Answer = null;
            Assert.False(handler.SendMidiMessage(new MidiMessage(new byte[] { 0x90, 0x3C, 0x7F })));
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The card: keeps what it is sent and answers with Answer (null: it throws).</summary>
        private class Card : ISyncCard
        {
            public readonly BlockingCollection<object> Received = new BlockingCollection<object>();
            public bool? Answer = true;

            public bool SyncCardIsDetected => true;
            public event EventHandler<RawMidiDataEventArgs> RawMidiDataArrived { add { } remove { } }
            public event EventHandler<GpiInputDataEventArgs> GpiInputDataArrived { add { } remove { } }
            public event EventHandler<TimecodeDataEventArgs> TimecodeDataArrived { add { } remove { } }
            public event EventHandler SyncCardDetected { add { } remove { } }

            public bool SendMidiMessage(MidiMessage midiMessage) => Add(midiMessage);
            public bool SendGpiOutputStates(GpioCollection gpiOutputStates) => Add(gpiOutputStates);
            public bool SendFrameRate(eFrameRate requestedFrameRate) => Add(requestedFrameRate);
            public bool SendTimecodeSource(TimecodeSourceNames timecodeSource) => Add(timecodeSource);

            private bool Add(object value)
            {
                if (Answer == null)
                {
                    throw new InvalidOperationException("card gone");
                }
                Received.Add(value);
                return Answer.Value;
            }
        }
    }
}
