using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.UtilsLib;
using Xunit;

namespace BroadcastControlSurface.Tests
{
    /// <summary>The control surface program, started once for the class through its app class and its telnet prompt.</summary>
    public sealed class RunningControlSurface : IDisposable
    {
        private readonly TcpClient client;

        public RunningControlSurface()
        {
            var app = (PriroraConsoleApp)Activator.CreateInstance(
                System.Type.GetType("BroadcastControlSurface.ControlSurfaceApp, BroadcastControlSurface", true), true);
            Exception failure = null;
            var main = new Thread(() =>
            {
                try { app.Main(new string[0]); }
                catch (Exception e) { failure = e; }
            }) { IsBackground = true };
            main.Start();

            var until = DateTime.Now.AddSeconds(60);
            while (client == null && DateTime.Now < until && main.IsAlive)
            {
                try { client = new TcpClient("127.0.0.1", 2328); }
                catch (SocketException) { Thread.Sleep(200); }
            }
            Assert.True(client != null, "no telnet prompt on 2328: " + failure);
        }

        /// <summary>Types the line until the answer holds the text (the prompt may come before the main section has run).</summary>
        public string TypeLine(string line, string awaited)
        {
            var stream = client.GetStream();
            string answer = "";
            var until = DateTime.Now.AddSeconds(60);
            while (!answer.Contains(awaited) && DateTime.Now < until)
            {
                var bytes = Encoding.ASCII.GetBytes(line + "\r\n");
                stream.Write(bytes, 0, bytes.Length);
                answer = ReadFor(stream, TimeSpan.FromSeconds(2));
            }
            return answer;
        }

        private static string ReadFor(NetworkStream stream, TimeSpan time)
        {
            var text = new StringBuilder();
            var buffer = new byte[4096];
            var until = DateTime.Now + time;
            stream.ReadTimeout = 500;
            while (DateTime.Now < until)
            {
                try
                {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    if (n <= 0) break;
                    text.Append(Encoding.ASCII.GetString(buffer, 0, n));
                }
                catch (System.IO.IOException)
                {
                    // Nothing more for now.
                }
            }
            return text.ToString();
        }

        public void Dispose()
        {
            client?.Dispose();
            // As the start sequencer's close request ends the program.
            LifetimeManagement.InformShuttingDown(ShutdownSource.Sss);
        }
    }

    public class ProgramTests : IClassFixture<RunningControlSurface>
    {
        private readonly RunningControlSurface surface;

        public ProgramTests(RunningControlSurface surface)
        {
            this.surface = surface;
        }

        [Fact]
        public void RunsItsInitSectionsAndListsWhatTheyMadeOnItsTelnetPrompt()
        {
            string answer = surface.TypeLine("ASSigner LFuncs", "ID: PsuPowerStatus Local 0 1");

            Assert.Contains("ControlSurface>", answer);
            // The status bar, as the front panel subscribes to it; the surface's input monitor, as the front panel's
            // hibernation manager registers it; the two PSU status functions of the power status manager.
            Assert.Contains("ID: ControlSurface Status Bar Single 0 0", answer);
            Assert.Contains("ID: InputMonitor.Surface.HibernationState", answer);
            Assert.Contains("ID: PsuPowerStatus Local 0 0", answer);
            Assert.Contains("ID: PsuPowerStatus Local 0 1", answer);
        }

        [Fact]
        public void AFoundTileGetsTheFunctionPanelAdaptorsOfItsStripsAndFaders()
        {
            // The tile manager's tile-created handler, as a channel tile (strips 8 and 9) and a TS300 centre tile
            // (focus and master faders with PFL switches) are found.
            surface.TypeLine("ASSigner LFuncs", "ID: PsuPowerStatus Local 0 1");
            var connectDevice = Type.GetType("BroadcastControlSurface.TileControlAdaptors, BroadcastControlSurface", true)
                .GetMethod("ConnectDevice");
            connectDevice.Invoke(null, new object[]
                { null, new ChanTileValueEventArgs { TileType = TileType.ChannelStrip, StripOffset = 8, NumStrips = 2 } });
            connectDevice.Invoke(null, new object[] { null, new TileValueEventArgs { TileType = TileType.Ts300Centre } });

            string answer = surface.TypeLine("ASSigner LFuncs", "ID: Ts300CentreTile.MasterFaderFP.FPAdaptor.Title");

            // Strips at the Regular regularity (listed under another name of its value), one each.
            Assert.Matches(@"ID: ChanTile\.StripFP\.FPAdaptor\.Title \w+ 8 0", answer);
            Assert.Matches(@"ID: ChanTile\.StripFaderFP\.FPAdaptor\.Title \w+ 9 0", answer);
            Assert.DoesNotMatch(@"ID: ChanTile\.StripFP\.FPAdaptor\.Title \w+ 10 0", answer);
            Assert.Matches(@"ID: ChanTile\.Strip\.Disableable\.PflSwitch\.DisableableSwitchFunction \w+ 9 0", answer);
            Assert.Contains("ID: Ts300CentreTile.FocusFaderFP.FPAdaptor.Title Common 0 0", answer);
            Assert.Contains("ID: Ts300CentreTile.MasterFaderFP.FPAdaptor.Title Common 0 0", answer);
            Assert.Contains("ID: MasterTile.Master.Disableable.Pfl.Switch.DisableableSwitchFunction Common 0 0", answer);
        }
    }
}
