// Stand-in for a DSP engine node: the processor the audio engine's NetworkConnection links to over TCP (port 50000
// on the node's address). It accepts the link, reads the framed messages the console sends (plain frames: command,
// payload length, payload; push frames: -1, length, push header, payload), keeps them, and answers a connection
// sync request (command 4) with the same id, which is what a link joining an already connected engine waits for,
// the version handshake (command 10) that the audio engine's connection manager opens each link with, and its
// requests for the engine's alert log (command 14), of which the node keeps none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace PRIRORA.DspEngine
{
    public sealed class DspEngineNode : IDisposable
    {
        /// <summary>The command of a connection sync request and of its reply.</summary>
        public const int ConnectionSyncCommand = 4;

        /// <summary>The command of the version handshake and of its reply.</summary>
        public const int HandshakeCommand = 10;

        /// <summary>The command of a request for a block of the engine's alert log and of its reply.</summary>
        public const int AlertLogBlockCommand = 14;

        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private readonly List<ReceivedMessage> received = new List<ReceivedMessage>();
        private readonly object sync = new object();
        private bool stopped;

        public DspEngineNode(IPAddress address, int port)
        {
            listener = new TcpListener(address, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            new Thread(AcceptLinks) { IsBackground = true, Name = "DSP engine node " + address }.Start();
        }

        /// <summary>Every message received so far, in arrival order.</summary>
        public IReadOnlyList<ReceivedMessage> Received
        {
            get { lock (sync) return received.ToList(); }
        }

        /// <summary>The number of links the node holds open.</summary>
        public int OpenLinks
        {
            get { lock (sync) return clients.Count(c => c.Connected); }
        }

        /// <summary>Waits for a message with the command, or returns null when none came in time.</summary>
        public ReceivedMessage WaitForMessage(int command, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            lock (sync)
            {
                while (true)
                {
                    ReceivedMessage message = received.FirstOrDefault(m => m.Command == command);
                    TimeSpan left = end - DateTime.UtcNow;
                    if (message != null || left <= TimeSpan.Zero)
                        return message;
                    Monitor.Wait(sync, left);
                }
            }
        }

        /// <summary>Drops every link and stops accepting new ones, as a node that goes off the network.</summary>
        public void Stop()
        {
            lock (sync)
            {
                stopped = true;
                listener.Stop();
                foreach (TcpClient client in clients)
                    client.Close();
                clients.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void AcceptLinks()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                lock (sync)
                {
                    if (stopped)
                    {
                        client.Close();
                        return;
                    }
                    clients.Add(client);
                }
                new Thread(() => ReadLink(client)) { IsBackground = true, Name = "DSP engine node link" }.Start();
            }
        }

        private void ReadLink(TcpClient client)
        {
            try
            {
                var reader = new BinaryReader(client.GetStream());
                while (true)
                {
                    int command = reader.ReadInt32();
                    int length = reader.ReadInt32();
                    uint? sequenceNumber = null;
                    if (command == -1)
                    {
                        // Push frame: version, header size, command, sequence number, then the payload.
                        reader.ReadInt16();
                        short headerSize = reader.ReadInt16();
                        command = reader.ReadInt32();
                        sequenceNumber = reader.ReadUInt32();
                        reader.ReadBytes(headerSize - 12);
                        length -= headerSize;
                    }
                    byte[] payload = reader.ReadBytes(length);
                    if (payload.Length < length)
                        return; // the console closed the link mid-message

                    lock (sync)
                    {
                        received.Add(new ReceivedMessage(command, sequenceNumber, payload));
                        Monitor.PulseAll(sync);
                    }

                    if (command == ConnectionSyncCommand)
                        Send(client, ConnectionSyncCommand, payload);
                    else if (command == HandshakeCommand)
                        Send(client, HandshakeCommand, HandshakeReply(payload));
                    else if (command == AlertLogBlockCommand)
                        Send(client, AlertLogBlockCommand, new byte[] { 0, 0 }); // no error, and the empty block that ends the log
                }
            }
            catch (Exception)
            {
                // The link is gone (closed by either side).
            }
            finally
            {
                lock (sync)
                    clients.Remove(client);
                client.Close();
            }
        }

        /// <summary>
        /// The reply of an engine that runs the software version the console asks for (the request's NUL-ended string)
        /// on a Broadcast DSP with a D120 sound card, and takes the message protocol that the console offers (the request's
        /// trailer: its length, then the protocol).
        /// </summary>
        private static byte[] HandshakeReply(byte[] request)
        {
            int versionEnd = Array.IndexOf(request, (byte)0) + 1;
            var reply = new MemoryStream();
            var writer = new BinaryWriter(reply);
            writer.Write(11223345); // the key of the reply layout that follows
            writer.Write(request, 0, versionEnd); // software version
            writer.Write((byte)0); // build date: none
            writer.Write(0u); // sound card firmware version: none reported
            writer.Write(11); // DSP hardware variant: DspHardwareVariant.Broadcast
            writer.Write(2u); // sound card hardware variant: DspSoundCardHardwareVariant.D120
            writer.Write(request, versionEnd, request.Length - versionEnd);
            return reply.ToArray();
        }

        private static void Send(TcpClient client, int command, byte[] payload)
        {
            var frame = new MemoryStream();
            var writer = new BinaryWriter(frame);
            writer.Write(command);
            writer.Write(payload.Length);
            writer.Write(payload);
            client.GetStream().Write(frame.GetBuffer(), 0, (int)frame.Length);
        }
    }

    /// <summary>A message the node received: its command, the sequence number of a push frame, and its payload.</summary>
    public sealed class ReceivedMessage
    {
        public ReceivedMessage(int command, uint? sequenceNumber, byte[] payload)
        {
            Command = command;
            SequenceNumber = sequenceNumber;
            Payload = payload;
        }

        public int Command { get; }

        public uint? SequenceNumber { get; }

        public byte[] Payload { get; }
    }
}
