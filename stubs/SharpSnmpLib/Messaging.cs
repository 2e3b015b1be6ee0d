// Stand-in for the SNMP library's messages (not served by NuGet): v1 and v2c messages with a community and one PDU,
// read from and written to BER.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lextm.SharpSnmpLib.Messaging
{
    /// <summary>The security part of a message: for v1 and v2c the community, which names no user.</summary>
    public sealed class SecurityParameters
    {
        public SecurityParameters(OctetString community) { Community = community; }

        public OctetString Community { get; }

        public OctetString UserName => new OctetString("");
    }

    public sealed class Pdu
    {
        public Pdu(SnmpType type, int requestId, ErrorCode errorStatus, int errorIndex, IList<Variable> variables)
        {
            TypeCode = type;
            RequestId = new Integer32(requestId);
            ErrorStatus = new Integer32((int)errorStatus);
            ErrorIndex = new Integer32(errorIndex);
            Variables = variables;
        }

        public SnmpType TypeCode { get; }

        public Integer32 RequestId { get; }

        public Integer32 ErrorStatus { get; }

        public Integer32 ErrorIndex { get; }

        public IList<Variable> Variables { get; }
    }

    public interface ISnmpMessage
    {
        VersionCode Version { get; }

        SecurityParameters Parameters { get; }

        Pdu Pdu();

        SnmpType TypeCode();
    }

    public sealed class SnmpMessage : ISnmpMessage
    {
        private readonly Pdu m_pdu;

        public SnmpMessage(VersionCode version, OctetString community, Pdu pdu)
        {
            Version = version;
            Parameters = new SecurityParameters(community);
            m_pdu = pdu;
        }

        public VersionCode Version { get; }

        public SecurityParameters Parameters { get; }

        public Pdu Pdu() => m_pdu;

        public SnmpType TypeCode() => m_pdu.TypeCode;

        public byte[] ToBytes()
        {
            var variables = m_pdu.Variables.SelectMany(v => Ber.Encode(SnmpType.Sequence, Ber.Encode(v.Id).Concat(Ber.Encode(v.Data)).ToArray()));
            byte[] pdu = Ber.Encode(m_pdu.TypeCode, Ber.Encode(m_pdu.RequestId).Concat(Ber.Encode(m_pdu.ErrorStatus))
                .Concat(Ber.Encode(m_pdu.ErrorIndex)).Concat(Ber.Encode(SnmpType.Sequence, variables.ToArray())).ToArray());
            return Ber.Encode(SnmpType.Sequence, Ber.Encode(new Integer32((int)Version)).Concat(Ber.Encode(Parameters.Community)).Concat(pdu).ToArray());
        }

        /// <summary>Reads a v1 or v2c message; throws on anything else.</summary>
        public static SnmpMessage Parse(byte[] buffer)
        {
            int offset = 0;
            byte[] message = Ber.Read(buffer, ref offset, out SnmpType type);
            if (type != SnmpType.Sequence)
                throw new InvalidDataException("Not an SNMP message");
            offset = 0;
            var version = (VersionCode)(int)Ber.ToInteger(Ber.Read(message, ref offset, out type));
            if (version == VersionCode.V3)
                throw new NotSupportedException("SNMP v3 messages are not read here");
            var community = new OctetString(Ber.Read(message, ref offset, out type));
            byte[] pdu = Ber.Read(message, ref offset, out SnmpType pduType);
            offset = 0;
            int requestId = (int)Ber.ToInteger(Ber.Read(pdu, ref offset, out type));
            var errorStatus = (ErrorCode)(int)Ber.ToInteger(Ber.Read(pdu, ref offset, out type));
            int errorIndex = (int)Ber.ToInteger(Ber.Read(pdu, ref offset, out type));
            byte[] list = Ber.Read(pdu, ref offset, out type);
            var variables = new List<Variable>();
            for (int listOffset = 0; listOffset < list.Length;)
            {
                byte[] binding = Ber.Read(list, ref listOffset, out type);
                int bindingOffset = 0;
                var id = (ObjectIdentifier)Ber.Decode(SnmpType.ObjectIdentifier, Ber.Read(binding, ref bindingOffset, out type));
                byte[] value = Ber.Read(binding, ref bindingOffset, out SnmpType valueType);
                variables.Add(new Variable(id, Ber.Decode(valueType, value)));
            }
            return new SnmpMessage(version, community, new Pdu(pduType, requestId, errorStatus, errorIndex, variables));
        }
    }
}
