using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using Xunit;

namespace RalneRen.AppInit.Tests
{
    /// <summary>A console program on the app framework: its init sections start it, its telnet prompt answers, its exit command ends Main.</summary>
    public class ConsoleAppTests
    {
        sealed class TestConsoleApp : PriroraConsoleApp
        {
            readonly int m_telnetPort;

            public TestConsoleApp(int telnetPort)
            {
                m_telnetPort = telnetPort;
            }

            protected override void ConfigureInitParameters()
            {
                base.ConfigureInitParameters();
                InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "TestConsoleApp");
                InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", m_telnetPort);
                InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", false);
                InitParameters.AddParameter("DetectNetworkAdapters.DetectionScope", DetectionScope.LocalOnly);
                InitParameters.AddParameter("StartNetworkDatabaseDiscovery.NetworkComponentType", NetworkComponentType.MeterDataManagerService);
            }

            protected override void ConfigureInitOrder()
            {
                base.ConfigureInitOrder();
                // The exit, as the start sequencer's close request ends a program.
                GetConsoleAppMainInitSection().AddLast(CreateInitElement("Exit command", parameters =>
                    Interp.Instance.AddCmd(new Cmd("Exit", "Ends the program", () => LifetimeManagement.InformShuttingDown(ShutdownSource.Sss)))));
            }
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string ReadUntil(NetworkStream stream, string expected, StringBuilder text)
        {
            var buffer = new byte[4096];
            var until = DateTime.Now.AddSeconds(5);
            try
            {
                while (!text.ToString().Contains(expected) && DateTime.Now < until)
                {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    if (n <= 0) break;
                    text.Append(Encoding.ASCII.GetString(buffer, 0, n));
                }
            }
            catch (System.IO.IOException)
            {
                // No answer within the read timeout: the caller types again.
            }
            return text.ToString();
        }

        [Fact]
        public void StartsThroughItsSectionsAnswersOverTelnetAndExits()
        {
            int port = FreePort();
            Exception failure = null;
            var main = new Thread(() =>
            {
                try { new TestConsoleApp(port).Main(new string[0]); }
                catch (Exception e) { failure = e; }
            }) { IsBackground = true };
            main.Start();

            TcpClient client = null;
            var until = DateTime.Now.AddSeconds(60);
            while (client == null && DateTime.Now < until && main.IsAlive)
            {
                try { client = new TcpClient("127.0.0.1", port); }
                catch (SocketException) { Thread.Sleep(200); }
            }
            Assert.True(client != null, "no telnet prompt: " + failure);

            using (client)
            {
                var stream = client.GetStream();
                stream.ReadTimeout = 5000;
                var text = new StringBuilder();
                // The common commands answer with the sections as configured: the app's element in its main section, before the end section.
                until = DateTime.Now.AddSeconds(60);
                while (!text.ToString().Contains("PriroraConsoleApp.End") && DateTime.Now < until)
                {
                    var line = Encoding.ASCII.GetBytes("Initialisation ShowInitOrder\r\n");
                    stream.Write(line, 0, line.Length);
                    ReadUntil(stream, "PriroraConsoleApp.End", text);
                }
                string order = text.ToString();
                Assert.Contains("StartNetworkDatabaseDiscovery", order);
                int exitCommand = order.IndexOf("Exit command", StringComparison.Ordinal);
                Assert.InRange(exitCommand, 0, order.IndexOf("PriroraConsoleApp.End", StringComparison.Ordinal));

                // Typed again until Main returns, as the answer above may come before the main section has run.
                var exit = Encoding.ASCII.GetBytes("Exit\r\n");
                until = DateTime.Now.AddSeconds(30);
                do { stream.Write(exit, 0, exit.Length); }
                while (!main.Join(2000) && DateTime.Now < until);
                Assert.False(main.IsAlive, "Main did not return after Exit");
                Assert.Null(failure);
            }
        }
    }
}
