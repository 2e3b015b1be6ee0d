using System;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;

namespace NetworkDatabasePeer
{
    [ServiceContract]
    public interface IPeerEcho
    {
        [OperationContract]
        string Echo(string text);
    }

    public class PeerEcho : IPeerEcho
    {
        public string Echo(string text) => "peer: " + text;
    }

    /// <summary>
    /// Usage: NetworkDatabasePeer port networkGroup. Registers IPeerEcho on TCP, answers discovery on
    /// 127.0.0.1 as an AudioServer in that group (rank Master), prints its local information endpoint and
    /// runs until its input closes.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var service = new SingletonManagedService<IPeerEcho>(new PeerEcho(), new Binding[] { new NetTcpBinding(SecurityMode.None) });
            service.OpenService();
            var settings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, Port = int.Parse(args[0]) };
            using (var database = new NetworkDatabase(settings, new NetworkGroupManager(args[1], MachineRank.Master, 1, true)))
            {
                database.StartDiscovering(NetworkComponentType.AudioServer);
                database.MakeDiscoverable();
                Console.WriteLine("Endpoint " + database.LocalInformationEndpoint);
                while (Console.ReadLine() != null)
                {
                }
            }
            service.Dispose();
        }
    }
}
