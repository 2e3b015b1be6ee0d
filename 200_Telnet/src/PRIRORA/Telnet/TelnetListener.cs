using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.TermMan;

namespace PRIRORA.Telnet
{
    /// <summary>
    ///     The process's telnet server: accepts clients on a port, hands each line a client types to the reader set
    ///     with <see cref="SetReader"/>, and sends the process's output (through <see cref="TelnetWriter"/>) to every
    ///     client.
    /// </summary>
    public class TelnetListener
    {
        private const byte Iac = 255;
        private const byte Sb = 250;
        private const byte Se = 240;
        private const byte Will = 251;
        private const byte Dont = 254;

        private static readonly object s_lock = new object();
        private static readonly List<TcpClient> s_clients = new List<TcpClient>();
        private static TcpListener s_server;
        private static WriteableReader s_reader;

        /// <summary>Starts listening on <paramref name="port"/> on every local address.</summary>
        public TelnetListener(int port)
        {
            var server = new TcpListener(IPAddress.Any, port);
            server.Start();
            lock (s_lock)
                s_server = server;
            new Thread(() => AcceptClients(server)) { IsBackground = true, Name = "TelnetListener" }.Start();
        }

        public static void SetReader(WriteableReader reader)
        {
            lock (s_lock)
                s_reader = reader;
        }

        public static void StopServer()
        {
            lock (s_lock)
            {
                s_server?.Stop();
                s_server = null;
            }
        }

        public static void RemoveAllClients()
        {
            lock (s_lock)
            {
                foreach (var client in s_clients)
                    client.Close();
                s_clients.Clear();
            }
        }

        /// <summary>Sends text to every client, with telnet's CR LF line ends.</summary>
        internal static void Send(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text.Replace("\r\n", "\n").Replace("\n", "\r\n"));
            lock (s_lock)
            {
                foreach (var client in s_clients.ToArray())
                {
                    try
                    {
                        client.GetStream().Write(bytes, 0, bytes.Length);
                    }
                    catch (Exception)
                    {
                        client.Close();
                        s_clients.Remove(client);
                    }
                }
            }
        }

        private static void AcceptClients(TcpListener server)
        {
            try
            {
                while (true)
                {
                    var client = server.AcceptTcpClient();
                    lock (s_lock)
                        s_clients.Add(client);
                    new Thread(() => ReadClient(client)) { IsBackground = true, Name = "TelnetClient" }.Start();
                }
            }
            catch (SocketException)
            {
                // the server was stopped
            }
        }

        /// <summary>Collects the client's typed lines, leaving out telnet's option negotiation.</summary>
        private static void ReadClient(TcpClient client)
        {
            var line = new List<byte>();
            try
            {
                var stream = client.GetStream();
                int b;
                while ((b = stream.ReadByte()) >= 0)
                {
                    if (b == Iac)
                    {
                        int command = stream.ReadByte();
                        if (command == Sb)
                            while ((b = stream.ReadByte()) >= 0 && b != Se) { }
                        else if (command >= Will && command <= Dont)
                            stream.ReadByte(); // WILL, WONT, DO and DONT carry an option byte
                        if (command != Iac)
                            continue;
                    }

                    if (b == '\n')
                    {
                        WriteableReader reader;
                        lock (s_lock)
                            reader = s_reader;
                        reader?.WriteLine(Encoding.UTF8.GetString(line.ToArray()));
                        line.Clear();
                    }
                    else if (b != '\r' && b != 0)
                    {
                        line.Add((byte) b);
                    }
                }
            }
            catch (Exception)
            {
                // the client went away
            }

            lock (s_lock)
                s_clients.Remove(client);
            client.Close();
        }
    }
}
