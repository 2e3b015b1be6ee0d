// Stand-in for the SNMP library's agent pipeline (not served by NuGet): the objects an agent answers for, the store
// that holds them, and an engine that answers v1/v2c GET and SET requests over UDP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Lextm.SharpSnmpLib.Messaging;

namespace Lextm.SharpSnmpLib.Pipeline
{
    /// <summary>Thrown by an object that refuses a read or a write.</summary>
    public class AccessFailureException : Exception
    {
    }

    public interface ISnmpObject
    {
        /// <summary>The object answering for <paramref name="id"/>, or null.</summary>
        ScalarObject MatchGet(ObjectIdentifier id);
    }

    public abstract class ScalarObject : ISnmpObject
    {
        protected ScalarObject(ObjectIdentifier id) { Id = id; }

        public ObjectIdentifier Id { get; }

        public abstract ISnmpData Data { get; set; }

        public ScalarObject MatchGet(ObjectIdentifier id) => Id.Equals(id) ? this : null;
    }

    /// <summary>A table: its cells are the scalar objects it lists at the time of the request.</summary>
    public abstract class TableObject : ISnmpObject
    {
        protected abstract IEnumerable<ScalarObject> Objects { get; }

        public ScalarObject MatchGet(ObjectIdentifier id) => Objects.FirstOrDefault(o => o.Id.Equals(id));
    }

    public sealed class ObjectStore
    {
        private readonly List<ISnmpObject> m_objects = new List<ISnmpObject>();

        public void Add(ISnmpObject snmpObject)
        {
            lock (m_objects)
                m_objects.Add(snmpObject);
        }

        public ScalarObject GetObject(ObjectIdentifier id)
        {
            lock (m_objects)
                return m_objects.Select(o => o.MatchGet(id)).FirstOrDefault(o => o != null);
        }
    }

    public sealed class ListenerBinding
    {
        public ListenerBinding(IPEndPoint endpoint) { Endpoint = endpoint; }

        public IPEndPoint Endpoint { get; }
    }

    public interface ISnmpContext
    {
        ListenerBinding Binding { get; }

        ISnmpMessage Request { get; }

        ISnmpMessage Response { get; }

        IPEndPoint Sender { get; }

        DateTime CreatedTime { get; }
    }

    public interface ILogger
    {
        void Log(ISnmpContext context);
    }

    /// <summary>
    /// Answers GET and SET requests of SNMP v1 and v2c for the objects of a store, on one UDP endpoint. A GET needs
    /// the read or the write community, a SET the write community; other messages are dropped.
    /// </summary>
    public sealed class SnmpEngine : IDisposable
    {
        private sealed class Context : ISnmpContext
        {
            public ListenerBinding Binding { get; set; }
            public ISnmpMessage Request { get; set; }
            public ISnmpMessage Response { get; set; }
            public IPEndPoint Sender { get; set; }
            public DateTime CreatedTime { get; } = DateTime.Now;
        }

        private readonly ObjectStore m_store;
        private readonly ILogger m_logger;
        private UdpClient m_socket;
        private Thread m_thread;

        public SnmpEngine(ObjectStore store, ILogger logger)
        {
            m_store = store;
            m_logger = logger;
        }

        /// <summary>The v3 user; this stand-in reads v1 and v2c messages only, so no request is checked against it.</summary>
        public Security.User User { get; set; }

        public string ReadCommunity { get; set; } = "public";

        public string WriteCommunity { get; set; } = "private";

        public bool Active => m_socket != null;

        /// <summary>The endpoint listened on; its port is the one given, or the one the system chose for port 0.</summary>
        public IPEndPoint Endpoint { get; private set; }

        public void Start(IPEndPoint endpoint)
        {
            if (Active)
                return;
            m_socket = new UdpClient(endpoint);
            Endpoint = (IPEndPoint)m_socket.Client.LocalEndPoint;
            UdpClient socket = m_socket;
            m_thread = new Thread(() => Listen(socket)) { IsBackground = true, Name = "SnmpEngine" };
            m_thread.Start();
        }

        public void Stop()
        {
            m_socket?.Close();
            m_socket = null;
        }

        public void Dispose() => Stop();

        private void Listen(UdpClient socket)
        {
            while (true)
            {
                IPEndPoint sender = null;
                byte[] request;
                try
                {
                    request = socket.Receive(ref sender);
                }
                catch (Exception)
                {
                    return; // closed
                }
                try
                {
                    var context = new Context { Binding = new ListenerBinding(Endpoint), Sender = sender, Request = SnmpMessage.Parse(request) };
                    var response = Answer((SnmpMessage)context.Request);
                    context.Response = response;
                    if (response != null)
                    {
                        byte[] bytes = response.ToBytes();
                        socket.Send(bytes, bytes.Length, sender);
                    }
                    m_logger?.Log(context);
                }
                catch (Exception)
                {
                    // not a message this engine reads: dropped
                }
            }
        }

        private SnmpMessage Answer(SnmpMessage request)
        {
            Pdu pdu = request.Pdu();
            string community = request.Parameters.Community.ToString();
            bool set = pdu.TypeCode == SnmpType.SetRequestPdu;
            if (!set && pdu.TypeCode != SnmpType.GetRequestPdu)
                return null;
            if (community != WriteCommunity && (set || community != ReadCommunity))
                return null;

            var answers = new List<Variable>();
            ErrorCode error = ErrorCode.NoError;
            int errorIndex = 0;
            for (int i = 0; i < pdu.Variables.Count; i++)
            {
                Variable variable = pdu.Variables[i];
                ScalarObject target = m_store.GetObject(variable.Id);
                try
                {
                    if (target == null)
                    {
                        if (request.Version == VersionCode.V1 || set)
                            throw new InvalidOperationException();
                        answers.Add(new Variable(variable.Id, new NoSuchObject()));
                        continue;
                    }
                    if (set)
                        target.Data = variable.Data;
                    answers.Add(new Variable(variable.Id, target.Data));
                }
                catch (Exception e)
                {
                    if (error == ErrorCode.NoError)
                    {
                        error = target == null ? (request.Version == VersionCode.V1 ? ErrorCode.NoSuchName : ErrorCode.NotWritable)
                            : e is AccessFailureException ? (set ? ErrorCode.NotWritable : ErrorCode.NoAccess) : ErrorCode.GenError;
                        errorIndex = i + 1;
                    }
                }
            }
            if (error != ErrorCode.NoError)
                answers = pdu.Variables.ToList(); // an error answers with the request's own variables
            return new SnmpMessage(request.Version, request.Parameters.Community,
                new Pdu(SnmpType.ResponsePdu, pdu.RequestId.ToInt32Value, error, errorIndex, answers));
        }
    }
}
