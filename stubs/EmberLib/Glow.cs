// Stand-in for EmberLib.Glow, the Ember+ library's Glow tree, values and walker (not served by NuGet): only the members
// that the Ember+ provider (068) calls, written from those callers. The encoding is this stand-in's own: an element is
// a tag, a length and its fields; a field is a tag, a length and its bytes; lengths and numbers are 7-bit varints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using EmberLib.Glow.Framing;

namespace EmberLib.Glow
{
    public abstract class GlowElement
    {
        /// <summary>The element's kind on the wire; 0 for elements this stand-in does not encode.</summary>
        internal virtual int ElementId => 0;

        internal virtual void WriteFields(Stream into, bool application)
        {
        }

        internal virtual void ReadField(int field, byte[] content)
        {
        }
    }

    public abstract class GlowContainer : GlowElement
    {
        private readonly List<GlowElement> children = new List<GlowElement>();

        public IEnumerable<GlowElement> Children => children;

        public void Insert(GlowElement child)
        {
            children.Add(child);
        }

        public void Encode(GlowOutput output)
        {
            output.Write(GlowCodec.Encode(this, output.BerOutputIsApplication));
        }

        internal override void WriteFields(Stream into, bool application)
        {
            if (children.Count > 0)
            {
                var nested = new MemoryStream();
                foreach (GlowElement child in children)
                {
                    GlowCodec.WriteElement(nested, child, application);
                }
                GlowCodec.WriteField(nested.ToArray(), GlowCodec.FieldChildren, into);
            }
        }

        internal override void ReadField(int field, byte[] content)
        {
            if (field == GlowCodec.FieldChildren)
            {
                int position = 0;
                while (position < content.Length)
                {
                    children.Add(GlowCodec.ReadElement(content, ref position, content.Length));
                }
            }
        }
    }

    public class GlowRootElementCollection : GlowContainer
    {
        internal override int ElementId => 1;

        public static GlowRootElementCollection CreateRoot()
        {
            return new GlowRootElementCollection();
        }
    }

    public abstract class GlowContentElement : GlowContainer
    {
    }

    public abstract class GlowNodeBase : GlowContentElement
    {
        public string Identifier { get; set; }

        internal override void WriteFields(Stream into, bool application)
        {
            GlowCodec.WriteString(Identifier, GlowCodec.FieldIdentifier, into);
            base.WriteFields(into, application);
        }

        internal override void ReadField(int field, byte[] content)
        {
            if (field == GlowCodec.FieldIdentifier)
            {
                Identifier = Encoding.UTF8.GetString(content);
            }
            base.ReadField(field, content);
        }
    }

    public class GlowQualifiedNode : GlowNodeBase
    {
        public GlowQualifiedNode(int[] path)
        {
            Path = path;
        }

        public int[] Path { get; private set; }

        internal override int ElementId => 2;

        internal override void WriteFields(Stream into, bool application)
        {
            GlowCodec.WritePath(Path, into);
            base.WriteFields(into, application);
        }

        internal override void ReadField(int field, byte[] content)
        {
            if (field == GlowCodec.FieldPath)
            {
                Path = GlowCodec.ReadPath(content);
            }
            base.ReadField(field, content);
        }
    }

    public abstract class GlowParameterBase : GlowContentElement
    {
        public string Identifier { get; set; }

        public GlowValue Value { get; set; }

        public int? Type { get; set; }

        public int? Access { get; set; }

        internal override void WriteFields(Stream into, bool application)
        {
            GlowCodec.WriteString(Identifier, GlowCodec.FieldIdentifier, into);
            if (Value != null)
            {
                GlowCodec.WriteField(Value.ToBytes(), GlowCodec.FieldValue, into);
            }
            GlowCodec.WriteNumber(Type, GlowCodec.FieldType, into);
            GlowCodec.WriteNumber(Access, GlowCodec.FieldAccess, into);
            base.WriteFields(into, application);
        }

        internal override void ReadField(int field, byte[] content)
        {
            switch (field)
            {
                case GlowCodec.FieldIdentifier: Identifier = Encoding.UTF8.GetString(content); break;
                case GlowCodec.FieldValue: Value = GlowValue.FromBytes(content); break;
                case GlowCodec.FieldType: Type = GlowCodec.ReadNumber(content); break;
                case GlowCodec.FieldAccess: Access = GlowCodec.ReadNumber(content); break;
                default: base.ReadField(field, content); break;
            }
        }
    }

    public class GlowQualifiedParameter : GlowParameterBase
    {
        public GlowQualifiedParameter(int[] path)
        {
            Path = path;
        }

        public int[] Path { get; private set; }

        internal override int ElementId => 3;

        internal override void WriteFields(Stream into, bool application)
        {
            GlowCodec.WritePath(Path, into);
            base.WriteFields(into, application);
        }

        internal override void ReadField(int field, byte[] content)
        {
            if (field == GlowCodec.FieldPath)
            {
                Path = GlowCodec.ReadPath(content);
            }
            base.ReadField(field, content);
        }
    }

    /// <summary>A command to the element it sits in (or to the root, when it sits in the root collection).</summary>
    public class GlowCommand : GlowContentElement
    {
        public GlowCommand(int number)
        {
            Number = number;
        }

        public int Number { get; private set; }

        internal override int ElementId => 4;

        internal override void WriteFields(Stream into, bool application)
        {
            GlowCodec.WriteNumber(Number, GlowCodec.FieldNumber, into);
        }

        internal override void ReadField(int field, byte[] content)
        {
            if (field == GlowCodec.FieldNumber)
            {
                Number = GlowCodec.ReadNumber(content);
            }
        }
    }

    // Element kinds that the walker names but that this stand-in neither writes nor reads.
    public abstract class GlowMatrixBase : GlowContentElement
    {
    }

    public abstract class GlowFunctionBase : GlowContentElement
    {
    }

    public abstract class GlowTemplateBase : GlowContentElement
    {
    }

    public abstract class GlowStreamEntry : GlowElement
    {
    }

    public abstract class GlowInvocationResult : GlowElement
    {
    }

    /// <summary>
    /// A parameter value: an integer (parameter types 1 integer and 6 enum), a real (2), a string (3) or a boolean
    /// (4). Its text is what TryParse takes back.
    /// </summary>
    public class GlowValue
    {
        private const byte KindNull = 0, KindInteger = 1, KindReal = 2, KindString = 3, KindBoolean = 4;

        private readonly byte kind;
        private readonly object value;

        private GlowValue(byte kind, object value)
        {
            this.kind = kind;
            this.value = value;
        }

        public static GlowValue Null { get; } = new GlowValue(KindNull, null);

        public static bool TryParse(string text, int type, IFormatProvider provider, out GlowValue value)
        {
            value = null;
            if (text == null)
            {
                return false;
            }
            switch (type)
            {
                case 1:
                case 6:
                    if (long.TryParse(text, NumberStyles.Integer, provider, out long integer))
                    {
                        value = new GlowValue(KindInteger, integer);
                    }
                    break;
                case 2:
                    if (double.TryParse(text, NumberStyles.Float, provider, out double real))
                    {
                        value = new GlowValue(KindReal, real);
                    }
                    break;
                case 3:
                    value = new GlowValue(KindString, text);
                    break;
                case 4:
                    if (bool.TryParse(text, out bool boolean))
                    {
                        value = new GlowValue(KindBoolean, boolean);
                    }
                    break;
            }
            return value != null;
        }

        public override string ToString()
        {
            switch (kind)
            {
                case KindInteger: return ((long)value).ToString(CultureInfo.InvariantCulture);
                case KindReal: return ((double)value).ToString("R", CultureInfo.InvariantCulture);
                case KindString: return (string)value;
                case KindBoolean: return ((bool)value).ToString();
                default: return string.Empty;
            }
        }

        internal byte[] ToBytes()
        {
            switch (kind)
            {
                case KindInteger: return new[] { kind }.Concat(GlowCodec.BigEndian((long)value)).ToArray();
                case KindReal: return new[] { kind }.Concat(GlowCodec.BigEndian(BitConverter.DoubleToInt64Bits((double)value))).ToArray();
                case KindString: return new[] { kind }.Concat(Encoding.UTF8.GetBytes((string)value)).ToArray();
                case KindBoolean: return new[] { kind, (byte)((bool)value ? 1 : 0) };
                default: return new[] { KindNull };
            }
        }

        internal static GlowValue FromBytes(byte[] bytes)
        {
            byte kind = bytes.Length > 0 ? bytes[0] : throw new GlowFormatException(3, "Empty value");
            switch (kind)
            {
                case KindNull: return Null;
                case KindInteger when bytes.Length == 9: return new GlowValue(kind, GlowCodec.FromBigEndian(bytes, 1));
                case KindReal when bytes.Length == 9: return new GlowValue(kind, BitConverter.Int64BitsToDouble(GlowCodec.FromBigEndian(bytes, 1)));
                case KindString: return new GlowValue(kind, Encoding.UTF8.GetString(bytes, 1, bytes.Length - 1));
                case KindBoolean when bytes.Length == 2: return new GlowValue(kind, bytes[1] != 0);
                default: throw new GlowFormatException(3, "Bad value of kind " + kind);
            }
        }
    }

    /// <summary>
    /// Visits a Glow tree: a root collection's elements with an empty path, any other container as itself. A node or
    /// parameter is visited with its path, then its children; a command with the path of the element it sits in.
    /// </summary>
    public abstract class GlowWalker
    {
        public void Walk(GlowContainer container)
        {
            if (container is GlowRootElementCollection)
            {
                foreach (GlowElement child in container.Children)
                {
                    Visit(child, new int[0]);
                }
            }
            else
            {
                Visit(container, new int[0]);
            }
        }

        private void Visit(GlowElement element, int[] parentPath)
        {
            int[] path = parentPath;
            switch (element)
            {
                case GlowQualifiedNode node:
                    path = node.Path;
                    OnNode(node, path);
                    break;
                case GlowQualifiedParameter parameter:
                    path = parameter.Path;
                    OnParameter(parameter, path);
                    break;
                case GlowCommand command:
                    OnCommand(command, parentPath);
                    break;
            }
            if (element is GlowContentElement content)
            {
                foreach (GlowElement child in content.Children)
                {
                    Visit(child, path);
                }
            }
        }

        protected abstract void OnCommand(GlowCommand glow, int[] path);

        protected abstract void OnParameter(GlowParameterBase glow, int[] path);

        protected abstract void OnNode(GlowNodeBase glow, int[] path);

        protected abstract void OnMatrix(GlowMatrixBase glow, int[] path);

        protected abstract void OnStreamEntry(GlowStreamEntry glow);

        protected abstract void OnFunction(GlowFunctionBase glow, int[] path);

        protected abstract void OnInvocationResult(GlowInvocationResult glow);

        protected abstract void OnTemplate(GlowTemplateBase glow, int[] path);
    }

    /// <summary>A message that does not decode; Code is the reader's error code.</summary>
    internal class GlowFormatException : Exception
    {
        public GlowFormatException(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; }
    }

    internal static class GlowCodec
    {
        internal const int FieldPath = 1, FieldIdentifier = 2, FieldValue = 3, FieldType = 4, FieldAccess = 5,
            FieldNumber = 6, FieldChildren = 7;

        // Element tags carry the application class bit or the context class bit, as the output asks.
        private const byte ApplicationClass = 0x40, ContextClass = 0x80, IdMask = 0x3F;

        internal static byte[] Encode(GlowElement element, bool application)
        {
            var stream = new MemoryStream();
            WriteElement(stream, element, application);
            return stream.ToArray();
        }

        internal static void WriteElement(Stream into, GlowElement element, bool application)
        {
            if (element.ElementId == 0)
            {
                throw new NotSupportedException(element.GetType().Name + " is not encoded");
            }
            var fields = new MemoryStream();
            element.WriteFields(fields, application);
            into.WriteByte((byte)(element.ElementId | (application ? ApplicationClass : ContextClass)));
            WriteVarint((ulong)fields.Length, into);
            fields.WriteTo(into);
        }

        /// <summary>Reads one element at position, which ends up past it.</summary>
        internal static GlowElement ReadElement(byte[] data, ref int position, int end)
        {
            int id = ReadByte(data, ref position, end) & IdMask;
            int length = (int)ReadVarint(data, ref position, end);
            int fieldsEnd = position + length;
            if (length < 0 || fieldsEnd > end)
            {
                throw new GlowFormatException(1, "Element runs past its container");
            }
            GlowElement element;
            switch (id)
            {
                case 1: element = new GlowRootElementCollection(); break;
                case 2: element = new GlowQualifiedNode(new int[0]); break;
                case 3: element = new GlowQualifiedParameter(new int[0]); break;
                case 4: element = new GlowCommand(0); break;
                default: throw new GlowFormatException(2, "Unknown element " + id);
            }
            while (position < fieldsEnd)
            {
                int field = ReadByte(data, ref position, fieldsEnd);
                int size = (int)ReadVarint(data, ref position, fieldsEnd);
                if (size < 0 || position + size > fieldsEnd)
                {
                    throw new GlowFormatException(1, "Field runs past its element");
                }
                var content = new byte[size];
                Array.Copy(data, position, content, 0, size);
                position += size;
                element.ReadField(field, content);
            }
            return element;
        }

        internal static void WriteField(byte[] content, int field, Stream into)
        {
            into.WriteByte((byte)field);
            WriteVarint((ulong)content.Length, into);
            into.Write(content, 0, content.Length);
        }

        internal static void WriteString(string text, int field, Stream into)
        {
            if (text != null)
            {
                WriteField(Encoding.UTF8.GetBytes(text), field, into);
            }
        }

        internal static void WriteNumber(int? number, int field, Stream into)
        {
            if (number.HasValue)
            {
                var content = new MemoryStream();
                WriteVarint((uint)number.Value, content);
                WriteField(content.ToArray(), field, into);
            }
        }

        internal static int ReadNumber(byte[] content)
        {
            int position = 0;
            return (int)(uint)ReadVarint(content, ref position, content.Length);
        }

        internal static void WritePath(int[] path, Stream into)
        {
            var content = new MemoryStream();
            foreach (int number in path ?? new int[0])
            {
                WriteVarint((uint)number, content);
            }
            WriteField(content.ToArray(), FieldPath, into);
        }

        internal static int[] ReadPath(byte[] content)
        {
            var path = new List<int>();
            int position = 0;
            while (position < content.Length)
            {
                path.Add((int)(uint)ReadVarint(content, ref position, content.Length));
            }
            return path.ToArray();
        }

        private static void WriteVarint(ulong number, Stream into)
        {
            do
            {
                byte low = (byte)(number & 0x7F);
                number >>= 7;
                into.WriteByte(number != 0 ? (byte)(low | 0x80) : low);
            }
            while (number != 0);
        }

        private static ulong ReadVarint(byte[] data, ref int position, int end)
        {
            ulong number = 0;
            for (int shift = 0; shift < 64; shift += 7)
            {
                byte b = ReadByte(data, ref position, end);
                number |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                {
                    return number;
                }
            }
            throw new GlowFormatException(1, "Number too long");
        }

        private static byte ReadByte(byte[] data, ref int position, int end)
        {
            if (position >= end)
            {
                throw new GlowFormatException(1, "Message ends early");
            }
            return data[position++];
        }

        internal static byte[] BigEndian(long number)
        {
            var bytes = new byte[8];
            for (int i = 7; i >= 0; i--, number >>= 8)
            {
                bytes[i] = (byte)number;
            }
            return bytes;
        }

        internal static long FromBigEndian(byte[] bytes, int offset)
        {
            long number = 0;
            for (int i = 0; i < 8; i++)
            {
                number = (number << 8) | bytes[offset + i];
            }
            return number;
        }
    }
}
