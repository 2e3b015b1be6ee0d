using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using PRIRORA.Telnet;
using PRIRORA.TermMan;
using Xunit;

namespace Telnet.Tests
{
    public class TelnetListenerTests
    {
        // After IAC only WILL, WONT, DO and DONT (251-254) carry an option byte; other commands
        // (here NOP, 241) stand alone, and IAC IAC is a data byte 255.
        [Fact]
        public void A_typed_line_reaches_the_reader_without_the_telnet_commands()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var reader = new WriteableReader();
            TelnetListener.SetReader(reader);
            new TelnetListener(port);
            try
            {
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    var bytes = new byte[] { (byte)'a', 255, 241, (byte)'b', 255, 251, 1, (byte)'c', 255, 250, 24, 1, 255, 240, (byte)'d', (byte)'\r', (byte)'\n' };
                    client.GetStream().Write(bytes, 0, bytes.Length);
                    var line = Task.Run(() => reader.ReadLine());
                    Assert.True(line.Wait(5000), "no line reached the reader");
                    Assert.Equal("abcd", line.Result);
                }
            }
            finally
            {
                TelnetListener.StopServer();
                TelnetListener.RemoveAllClients();
            }
        }
    }
}
