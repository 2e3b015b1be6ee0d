using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Initialisation;
using PRIRORA.UtilsLib;
using Xunit;

namespace TalbeVik.Tests
{
    /// <summary>The telnet prompt that every program's start sets up: a command typed over telnet on 127.0.0.1 reaches the interpreter and its output comes back.</summary>
    public class TelnetTests
    {
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void TypedCommandRunsAndItsOutputComesBack()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetHardwarePlatform(HardwarePlatform.PC);
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Windows);
            SystemFilePaths.SetProductFileStructure(SystemFilePaths.ProductFileStructure.TempestBroadcast);
            var received = new ManualResetEventSlim();
            Singleton<Interp>.Instance.AddCmd(new Cmd("Ping164", "Answers pong", () => { Console.WriteLine("pong-164"); received.Set(); }));
            int port = FreePort();
            var oldOut = Console.Out;
            var oldIn = Console.In;
            try
            {
                TelnetAndSeverityInit.InitTelnetAndSeverity("T164", telnetAlwaysEnabled: true, port: port);
                new Thread(() => Singleton<Interp>.Instance.CmdInterpLoop(null, null)) { IsBackground = true }.Start();

                using (var client = new TcpClient("127.0.0.1", port))
                {
                    var stream = client.GetStream();
                    stream.ReadTimeout = 5000;
                    Thread.Sleep(300);
                    var line = Encoding.ASCII.GetBytes("Ping164\r\n");
                    stream.Write(line, 0, line.Length);
                    Assert.True(received.Wait(5000), "the command did not reach the interpreter");

                    var text = new StringBuilder();
                    var buffer = new byte[1024];
                    var until = DateTime.Now.AddSeconds(5);
                    while (!text.ToString().Contains("pong-164") && DateTime.Now < until)
                    {
                        int n = stream.Read(buffer, 0, buffer.Length);
                        if (n <= 0) break;
                        text.Append(Encoding.ASCII.GetString(buffer, 0, n));
                    }
                    Assert.Contains("pong-164", text.ToString());
                }
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
        }
    }
}
