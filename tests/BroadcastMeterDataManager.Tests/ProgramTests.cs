using System;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.UtilsLib;
using Xunit;

namespace BroadcastMeterDataManager.Tests
{
    /// <summary>The meter data manager program as it starts: its init sections run and its telnet prompt answers.</summary>
    public class ProgramTests
    {
        static string ReadFor(NetworkStream stream, TimeSpan time)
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

        [Fact]
        public void StartsItsServicesAndAnswersOnItsTelnetPrompt()
        {
            var app = (PriroraConsoleApp)Activator.CreateInstance(
                Type.GetType("BroadcastMeterDataManager.MeterDataManagerApp, BroadcastMeterDataManager", true), true);
            Exception failure = null;
            var main = new Thread(() =>
            {
                try { app.Main(new string[0]); }
                catch (Exception e) { failure = e; }
            }) { IsBackground = true };
            main.Start();

            try
            {
                TcpClient client = null;
                var until = DateTime.Now.AddSeconds(60);
                while (client == null && DateTime.Now < until && main.IsAlive)
                {
                    try { client = new TcpClient("127.0.0.1", 2327); }
                    catch (SocketException) { Thread.Sleep(200); }
                }
                Assert.True(client != null, "no telnet prompt on 2327: " + failure);

                using (client)
                {
                    var stream = client.GetStream();
                    string answer = "";
                    until = DateTime.Now.AddSeconds(60);
                    // Typed again until the services' level is there: the prompt may come before the main section has run.
                    while (!Regex.IsMatch(answer, @"MeterDataDistributorService\s+True\s+True") && DateTime.Now < until)
                    {
                        var line = Encoding.ASCII.GetBytes("Services Show\r\n");
                        stream.Write(line, 0, line.Length);
                        answer = ReadFor(stream, TimeSpan.FromSeconds(2));
                    }
                    Assert.Contains("MeterDataManager>", answer);
                    // The distributor service that the meter data clients manager's endpoints open is up.
                    Assert.Matches(@"MeterDataDistributorService\s+True\s+True", answer);
                }
            }
            finally
            {
                // As the start sequencer's close request ends the program.
                LifetimeManagement.InformShuttingDown(ShutdownSource.Sss);
            }
        }
    }
}
