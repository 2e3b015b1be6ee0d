using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

namespace PRIRORA.DraneNo.IODevice.Tests
{
    public class SerialConnectionTests
    {
        private static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        // A serial device's control link (internal to the drivers) that the device closes is made again.
        [Fact]
        public void ALinkThePeerClosesIsConnectedAgain()
        {
            var device = new TcpListener(IPAddress.Loopback, 0);
            device.Start();
            object connection = Activator.CreateInstance(typeof(SerialDanteDeviceDriver).Assembly.GetType("DraneNo.IODevice.SerialConnection"));
            try
            {
                Call(connection, "Connect", "127.0.0.1", ((IPEndPoint)device.LocalEndpoint).Port);
                device.AcceptTcpClient().Close();

                Assert.True(device.AcceptTcpClientAsync().Wait(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                Call(connection, "Disconnect", false);
                device.Stop();
            }
        }
    }
}
