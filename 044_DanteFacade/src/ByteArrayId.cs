using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DanteFacade
{
    /// <summary>
    /// An identifier held as a fixed run of bytes, compared by value.
    /// </summary>
    public class ByteArrayId : IEquatable<ByteArrayId>
    {
        /// <summary>
        /// False for the all-zero id, which names nothing.
        /// </summary>
        public bool IsValid
        {
            get
            {
                foreach (byte b in m_bytes)
                {
                    if (b != 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A copy of the id's bytes.
        /// </summary>
        public byte[] Bytes
        {
            get { return (byte[])m_bytes.Clone(); }
        }

        private readonly byte[] m_bytes;

        public ByteArrayId(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            m_bytes = (byte[])bytes.Clone();
        }

        internal unsafe ByteArrayId(byte* bytes, ushort length)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            m_bytes = new byte[length];
            Marshal.Copy(new IntPtr(bytes), m_bytes, 0, length);
        }

        /// <summary>
        /// A shorter array is padded with zeros at the end; a longer one is refused.
        /// </summary>
        protected static byte[] ValidateAndPad(byte[] bytes, ushort length)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            if (bytes.Length > length)
            {
                throw new ArgumentException(string.Format("Id is longer than {0} bytes.", length), "bytes");
            }
            byte[] padded = new byte[length];
            Array.Copy(bytes, padded, bytes.Length);
            return padded;
        }

        /// <summary>
        /// False when the destination is null or the length differs from the id's.
        /// </summary>
        internal unsafe bool CopyToUnmanagedArray(byte* destination, int length)
        {
            if (destination == null || length != m_bytes.Length)
            {
                return false;
            }
            Marshal.Copy(m_bytes, 0, new IntPtr(destination), length);
            return true;
        }

        public bool Equals(ByteArrayId other)
        {
            if (ReferenceEquals(other, null) || other.IdType != IdType || other.m_bytes.Length != m_bytes.Length)
            {
                return false;
            }
            for (int i = 0; i < m_bytes.Length; ++i)
            {
                if (m_bytes[i] != other.m_bytes[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ByteArrayId);
        }

        /// <summary>Ids of the same kind with the same bytes are equal.</summary>
        protected virtual Type IdType
        {
            get { return GetType(); }
        }

        public override int GetHashCode()
        {
            int h = 0;
            foreach (byte b in m_bytes)
            {
                h = h * 31 ^ b;
            }
            return h;
        }

        /// <summary>
        /// Lower-case hex, two digits a byte, e.g. "000000000b17178c".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(m_bytes.Length * 2);
            foreach (byte b in m_bytes)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }

    /// <summary>
    /// An eight-byte Dante id (device, manufacturer or model id).
    /// </summary>
    public class Id64 : ByteArrayId
    {
        public Id64(byte[] bytes) : base(ValidateAndPad(bytes, 8))
        {
        }

        internal unsafe Id64(byte* bytes) : base(bytes, 8)
        {
        }
    }

    /// <summary>
    /// The eight-byte id of a Dante device.
    /// </summary>
    public class DeviceId : Id64
    {
        public DeviceId(byte[] bytes) : base(bytes)
        {
        }

        internal unsafe DeviceId(byte* bytes) : base(bytes)
        {
        }

        /// <summary>A device id is an eight-byte id like any other.</summary>
        protected override Type IdType
        {
            get { return typeof(Id64); }
        }
    }

    /// <summary>
    /// A Dante device id with the id of the process on it.
    /// </summary>
    public class InstanceId
    {
        private DeviceId m_danteDeviceId;
        private ushort m_processId;

        internal unsafe InstanceId(dante_instance_id instanceId)
        {
            m_danteDeviceId = new DeviceId(instanceId.device_id.data);
            m_processId = instanceId.process_id;
        }

        public DeviceId DanteDeviceId
        {
            get { return m_danteDeviceId; }
        }

        public ushort ProcessId
        {
            get { return m_processId; }
        }

        /// <summary>
        /// False when the device id is missing or the all-zero id (a client not yet given one).
        /// </summary>
        public bool IsValid
        {
            get { return m_danteDeviceId != null && m_danteDeviceId.IsValid; }
        }

        public override string ToString()
        {
            return m_danteDeviceId + "/" + m_processId;
        }
    }

    /// <summary>
    /// A version as major.minor.bugfix.
    /// </summary>
    public class Version
    {
        private int m_major;
        private int m_minor;
        private int m_bugfix;

        public Version(int major, int minor, int bugfix)
        {
            m_major = major;
            m_minor = minor;
            m_bugfix = bugfix;
        }

        internal Version(dante_version version) : this(version.major, version.minor, version.bugfix)
        {
        }

        /// <summary>
        /// 0.0.0, given when no version is known.
        /// </summary>
        public static Version Null = new Version(0, 0, 0);

        public int Major { get { return m_major; } }
        public int Minor { get { return m_minor; } }
        public int Bugfix { get { return m_bugfix; } }

        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}", m_major, m_minor, m_bugfix);
        }
    }
}
