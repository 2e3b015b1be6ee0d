// Stand-in for the SNMP library's data types (not served by NuGet): the values the agent's objects answer with, each
// writing its own BER encoding (type, length, contents).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Lextm.SharpSnmpLib
{
    public enum SnmpType
    {
        Unknown = 0,
        Integer32 = 0x02,
        OctetString = 0x04,
        Null = 0x05,
        ObjectIdentifier = 0x06,
        Sequence = 0x30,
        TimeTicks = 0x43,
        NoSuchObject = 0x80,
        GetRequestPdu = 0xA0,
        GetNextRequestPdu = 0xA1,
        ResponsePdu = 0xA2,
        SetRequestPdu = 0xA3,
    }

    public enum ErrorCode
    {
        NoError = 0,
        TooBig = 1,
        NoSuchName = 2,
        BadValue = 3,
        ReadOnly = 4,
        GenError = 5,
        NoAccess = 6,
        WrongType = 7,
        NotWritable = 17,
    }

    public enum VersionCode
    {
        V1 = 0,
        V2 = 1,
        V3 = 3,
    }

    public interface ISnmpData
    {
        SnmpType TypeCode { get; }

        /// <summary>The contents, without type and length.</summary>
        byte[] Contents { get; }
    }

    public sealed class Integer32 : ISnmpData
    {
        public Integer32(int value) { ToInt32Value = value; }

        public int ToInt32Value { get; }

        public SnmpType TypeCode => SnmpType.Integer32;

        public byte[] Contents => Ber.SignedBytes(ToInt32Value);

        public ErrorCode ToErrorCode() => (ErrorCode)ToInt32Value;

        public override string ToString() => ToInt32Value.ToString();
    }

    public sealed class TimeTicks : ISnmpData
    {
        public TimeTicks(uint value) { ToUInt32 = value; }

        public uint ToUInt32 { get; }

        public SnmpType TypeCode => SnmpType.TimeTicks;

        public byte[] Contents => Ber.SignedBytes(ToUInt32);

        public override string ToString() => ToUInt32.ToString();
    }

    public sealed class OctetString : ISnmpData
    {
        private readonly byte[] m_bytes;

        public OctetString(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }

        public OctetString(byte[] bytes) { m_bytes = bytes; }

        public SnmpType TypeCode => SnmpType.OctetString;

        public byte[] Contents => m_bytes;

        public override string ToString() => Encoding.UTF8.GetString(m_bytes);
    }

    public sealed class Null : ISnmpData
    {
        public SnmpType TypeCode => SnmpType.Null;

        public byte[] Contents => new byte[0];
    }

    /// <summary>The answer for an object the agent does not hold.</summary>
    public sealed class NoSuchObject : ISnmpData
    {
        public SnmpType TypeCode => SnmpType.NoSuchObject;

        public byte[] Contents => new byte[0];
    }

    public sealed class ObjectIdentifier : ISnmpData, IEquatable<ObjectIdentifier>
    {
        private readonly uint[] m_numbers;

        public ObjectIdentifier(string dotted) : this(dotted.Split('.').Select(uint.Parse).ToArray()) { }

        public ObjectIdentifier(uint[] numbers) { m_numbers = numbers; }

        public SnmpType TypeCode => SnmpType.ObjectIdentifier;

        public byte[] Contents
        {
            get
            {
                var bytes = new List<byte> { (byte)(m_numbers[0] * 40 + m_numbers[1]) };
                foreach (uint n in m_numbers.Skip(2))
                {
                    var part = new List<byte> { (byte)(n & 0x7F) };
                    for (uint rest = n >> 7; rest != 0; rest >>= 7)
                        part.Insert(0, (byte)(0x80 | (rest & 0x7F)));
                    bytes.AddRange(part);
                }
                return bytes.ToArray();
            }
        }

        internal static ObjectIdentifier FromContents(byte[] contents)
        {
            var numbers = new List<uint> { (uint)contents[0] / 40, (uint)contents[0] % 40 };
            uint n = 0;
            foreach (byte b in contents.Skip(1))
            {
                n = (n << 7) | (uint)(b & 0x7F);
                if ((b & 0x80) == 0) { numbers.Add(n); n = 0; }
            }
            return new ObjectIdentifier(numbers.ToArray());
        }

        public bool Equals(ObjectIdentifier other) => other != null && m_numbers.SequenceEqual(other.m_numbers);

        public override bool Equals(object obj) => Equals(obj as ObjectIdentifier);

        public override int GetHashCode() => ToString().GetHashCode();

        public override string ToString() => string.Join(".", m_numbers);
    }

    /// <summary>An object identifier with its value, as a request names it and a response answers it.</summary>
    public sealed class Variable
    {
        public Variable(ObjectIdentifier id, ISnmpData data = null)
        {
            Id = id;
            Data = data ?? new Null();
        }

        public ObjectIdentifier Id { get; }

        public ISnmpData Data { get; }
    }

    /// <summary>BER encoding and decoding of the types above.</summary>
    public static class Ber
    {
        public static byte[] Encode(ISnmpData data) => Encode(data.TypeCode, data.Contents);

        public static byte[] Encode(SnmpType type, byte[] contents)
        {
            var output = new MemoryStream();
            output.WriteByte((byte)type);
            if (contents.Length < 0x80)
            {
                output.WriteByte((byte)contents.Length);
            }
            else
            {
                byte[] length = BitConverter.GetBytes(contents.Length).Reverse().SkipWhile(b => b == 0).ToArray();
                output.WriteByte((byte)(0x80 | length.Length));
                output.Write(length, 0, length.Length);
            }
            output.Write(contents, 0, contents.Length);
            return output.ToArray();
        }

        /// <summary>Reads one element at <paramref name="offset"/>, moving it past the element.</summary>
        public static byte[] Read(byte[] buffer, ref int offset, out SnmpType type)
        {
            type = (SnmpType)buffer[offset++];
            int length = buffer[offset++];
            if ((length & 0x80) != 0)
            {
                int count = length & 0x7F;
                length = 0;
                for (int i = 0; i < count; i++)
                    length = (length << 8) | buffer[offset++];
            }
            byte[] contents = new byte[length];
            Array.Copy(buffer, offset, contents, 0, length);
            offset += length;
            return contents;
        }

        public static ISnmpData Decode(SnmpType type, byte[] contents)
        {
            switch (type)
            {
                case SnmpType.Integer32: return new Integer32((int)ToInteger(contents));
                case SnmpType.TimeTicks: return new TimeTicks((uint)ToInteger(contents));
                case SnmpType.OctetString: return new OctetString(contents);
                case SnmpType.ObjectIdentifier: return ObjectIdentifier.FromContents(contents);
                case SnmpType.NoSuchObject: return new NoSuchObject();
                default: return new Null();
            }
        }

        internal static long ToInteger(byte[] contents)
        {
            long value = (contents.Length > 0 && (contents[0] & 0x80) != 0 && contents.Length < 5) ? -1 : 0;
            foreach (byte b in contents)
                value = (value << 8) | b;
            return value;
        }

        internal static byte[] SignedBytes(long value)
        {
            var bytes = new List<byte>();
            do
            {
                bytes.Insert(0, (byte)(value & 0xFF));
                value >>= 8;
            }
            while (!(value == 0 && (bytes[0] & 0x80) == 0) && !(value == -1 && (bytes[0] & 0x80) != 0));
            return bytes.ToArray();
        }
    }
}
