/*
 * Managed view of one native SDP descriptor, plus the registry that tracks live instances by
 * native handle. Each Sdp registers itself on construction, and Refresh copies the session fields,
 * a GUID and every media description into managed objects while holding a per-instance lock.
 * Invalidate takes the instance out of the registry, adds it to a static list of invalidated SDPs
 * and zeroes its handle. ReplaceDapiResourceId moves the registry entry to a new handle and
 * re-reads everything. IsInvalidated, Invalidate and Refresh all take the same lock, which works
 * because C# lock is re-entrant for the thread that already holds it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace DanteFacade.Browsing
{
    public partial class Sdp : NetworkNode
    {
        /// <summary>
        /// Copy of the session-level fields of one descriptor, read once in the constructor and
        /// read-only afterwards. Null string pointers from the native getters become empty strings,
        /// and a null clock reference becomes DanteClockGrandmasterUuid.Empty.
        /// </summary>
        public class SessionData
        {
            private string m_originatorUserName;
            private ulong m_id;
            private UInt32 m_originatorIpAddress;
            private string m_name;
            private string m_information;
            private UInt32 m_connectionAddress;
            private DanteClockGrandmasterUuid m_networkClockReference;
            private string m_networkClockSubdomain;
            private UInt16 m_streamNumChannels;
            private UInt16 m_streamEncoding;
            private UInt32 m_streamSampleRate;
            private UInt16 m_streamPort;
            private byte m_streamPayloadType;
            
            internal unsafe SessionData(dante_sdp_descriptor* danteSdpDescriptor)
            {
                this.m_originatorUserName = new string(Module1.dante_sdp_get_origin_username(danteSdpDescriptor));
                this.m_id = Module1.dante_sdp_get_session_id(danteSdpDescriptor);
                this.m_originatorIpAddress = Module1.dante_sdp_get_origin_addr(danteSdpDescriptor);
                {
                    sbyte* ptr = Module1.dante_sdp_get_session_name(danteSdpDescriptor);
                    this.m_name = (((!((IntPtr)ptr).Equals(IntPtr.Zero)) ? new string(ptr) : string.Empty));
                }
                {
                    sbyte* ptr = Module1.dante_sdp_get_session_information(danteSdpDescriptor);
                    this.m_information = (((!((IntPtr)ptr).Equals(IntPtr.Zero)) ? new string((sbyte*)ptr) : string.Empty));
                }
                this.m_connectionAddress = Module1.dante_sdp_get_session_conn_addr(danteSdpDescriptor);
                {
                    dante_clock_grandmaster_uuid_t* grandmasterUuid = Module1.dante_sdp_get_network_clock_ref(danteSdpDescriptor);
                    this.m_networkClockReference = ((IntPtr)grandmasterUuid).Equals(IntPtr.Zero) ? DanteClockGrandmasterUuid.Empty : new DanteClockGrandmasterUuid(*grandmasterUuid);
                }
                {
                    dante_clock_subdomain_name_t* subdomainName = Module1.dante_sdp_get_network_clock_ref_domain(danteSdpDescriptor);
                    this.m_networkClockSubdomain = (((!((IntPtr)subdomainName).Equals(IntPtr.Zero)) ? new string((sbyte*)subdomainName) : string.Empty));
                }
                this.m_streamNumChannels = Module1.dante_sdp_get_stream_num_chans(danteSdpDescriptor);
                this.m_streamEncoding = Module1.dante_sdp_get_stream_encoding(danteSdpDescriptor);
                this.m_streamSampleRate = Module1.dante_sdp_get_stream_sample_rate(danteSdpDescriptor);
                this.m_streamPort = Module1.dante_sdp_stream_get_port(danteSdpDescriptor);
                this.m_streamPayloadType = Module1.dante_sdp_get_stream_payload_type(danteSdpDescriptor);
            }

            public string OriginatorUserName { get { return this.m_originatorUserName; } }
            public UInt64 Id { get { return this.m_id; } }
            public string Name { get { return this.m_name; } }
            /// <summary>
            /// Each read builds a new IPAddress from the stored 32-bit value.
            /// </summary>
            public System.Net.IPAddress OriginatorIpAddress { get { return new System.Net.IPAddress(this.m_originatorIpAddress); } }
            public System.Net.IPAddress ConnectionAddress { get { return new System.Net.IPAddress(this.m_connectionAddress); } }
            public string Information { get { return this.m_information; } }
            public DanteClockGrandmasterUuid NetworkClockReference { get { return this.m_networkClockReference; } }
            public string NetworkClockSubdomain { get { return this.m_networkClockSubdomain; } }
            public UInt16 StreamNumChannels { get { return this. m_streamNumChannels; } }
            public UInt16 StreamEncoding { get { return this. m_streamEncoding; } }
            public UInt32 StreamSampleRate { get { return this.m_streamSampleRate; } }
            public UInt16 StreamPort { get { return this.m_streamPort; } }
            public byte StreamPayloadType { get { return this.m_streamPayloadType; } }
        }

        /// <summary>
        /// Copy of one media description, chosen by its index within the descriptor; null id or
        /// title pointers become empty strings.
        /// </summary>
        public class MediaData
        {
            private string m_id;
            private uint m_clockOffset;
            private string m_title;
            private uint m_connectionAddress;
            private ushort m_port;
            
            /// <summary>
            /// Because index is a byte, only indexes 0 to 255 can be addressed.
            /// </summary>
            internal unsafe MediaData(dante_sdp_descriptor* danteSdpDescriptor, byte index)
            {
                {
                    sbyte* pointer = Module1.dante_sdp_get_mdesc_id(danteSdpDescriptor, index);
                    this.m_id = (((!((IntPtr)pointer).Equals(IntPtr.Zero)) ? new string(pointer) : string.Empty));
                }
                this.m_clockOffset = Module1.dante_sdp_get_mdesc_clock_offset(danteSdpDescriptor, index);
                {
                    sbyte* pointer = Module1.dante_sdp_get_mdesc_title(danteSdpDescriptor, index);
                    this.m_title = (((!((IntPtr)pointer).Equals(IntPtr.Zero)) ? new string(pointer) : string.Empty));
                }
                this.m_connectionAddress = Module1.dante_sdp_get_mdesc_conn_addr(danteSdpDescriptor, index);
                this.m_port = Module1.dante_sdp_get_mdesc_stream_port(danteSdpDescriptor, index);
            }

            public string Id { get { return this.m_id; } }
            public uint ClockOffset { get { return this.m_clockOffset; } }
            public string Title { get { return this.m_title; } }
            public ushort Port { get { return this.m_port; } }
            public System.Net.IPAddress ConnectionAddress { get { return new System.Net.IPAddress(this.m_connectionAddress); } }
        }

        /// <summary>
        /// Live SDPs keyed by their current native handle. ReplaceDapiResourceId moves an entry,
        /// and Invalidate removes it.
        /// </summary>
        internal static SdpRegistry Instances = new SdpRegistry();

        /// <summary>
        /// Invalidate appends to this list; GetAllInvalidSdpDescriptors hands out copies of it.
        /// </summary>
        private static List<Sdp> InvalidatedInstances = new List<Sdp>();
        private IntPtr m_dapiResourceId;
        private Object m_dapiResourceIdLock;
        private string m_guid;
        private SessionData m_sessionData;
        private List<MediaData> m_mediaDatas;

        /// <summary>
        /// Linear search over a snapshot of live SDPs that returns the first GUID match or null;
        /// invalidated SDPs are no longer in the registry, so they are never found here.
        /// </summary>
        internal static Sdp Get(string guid)
        {
            Sdp[] instances = Sdp.Instances.All;
            for (int i = 0; i < instances.Length; ++i)
            {
                var instance = instances[i];
                if (instance.m_guid.Equals(guid))
                    return instance;
            }
            return null;
        }

        /// <summary>
        /// Returns the registry's array snapshot, so registrations made later do not appear in it.
        /// </summary>
        public static IEnumerable<Sdp> GetAllValidSdpDescriptors()
        {
            return Sdp.Instances.All;
        }

        public static IEnumerable<Sdp> GetAllInvalidSdpDescriptors()
        {
            // ToArray returns a copy, so invalidations made later do not appear in it.
            return InvalidatedInstances.ToArray();
        }

        /// <param name="dapiResourceId">The DAPI resource identifier.</param>
        internal Sdp(IntPtr dapiResourceId)
        {
            // Fields get defaults, the instance registers, and then Refresh fills the GUID,
            // session and media data from the handle. Register's result is not used, so if the
            // handle is already registered the registry keeps its earlier object.
            m_dapiResourceId = dapiResourceId;
            m_dapiResourceIdLock = new object();
            m_guid = string.Empty;
            m_sessionData = null;
            m_mediaDatas = null; 

            Sdp.Instances.Register(m_dapiResourceId, this);
            Refresh();
        }

        /// <summary>
        /// Empty until Refresh runs on a live handle; keeps its last value after invalidation.
        /// </summary>
        public string Guid
        {
            get { return m_guid; }
        }

        /// <summary>
        /// Replaced as a whole by each Refresh, and read without taking the lock.
        /// </summary>
        public SessionData Session
        {
            get { return m_sessionData; }
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers cannot change the stored list and a
        /// concurrent Refresh cannot swap the list during the copy.
        /// </summary>
        public List<MediaData> Medias
        {
            get
            {
                lock (m_dapiResourceIdLock)
                {
                    return new List<MediaData>(m_mediaDatas);
                }
            }
        }

        /// <summary>
        /// A zero handle is the only sign of invalidation. Invalidate and Refresh call this while
        /// already holding the same lock, which is allowed because the lock is re-entrant.
        /// </summary>
        public override bool IsInvalidated
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                lock (m_dapiResourceIdLock)
                {
                    return m_dapiResourceId.Equals(IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// For example, node id 7 and GUID "dev105" give "SDP [7][dev105]".
        /// </summary>
        public override string ToString()
        {
            lock (m_dapiResourceIdLock)
            {
                var sb = new System.Text.StringBuilder();
                string guid = m_guid;
                sb.Append("SDP [").Append(NetworkNodeId).Append("][").Append(guid).Append("]");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Moves the registry entry from the old handle to the new one and re-reads all data under
        /// the instance lock. Deregister's result is not used, so this proceeds even if the old
        /// handle was already removed. A zero new handle makes Refresh return early, leaving the
        /// old data in place.
        /// </summary>
        private void ReplaceDapiResourceId(IntPtr newDapiResourceId)
        {
            lock (m_dapiResourceIdLock)
            {
                Sdp.Instances.Deregister(m_dapiResourceId);

                m_dapiResourceId = newDapiResourceId;
                Sdp.Instances.Register(m_dapiResourceId, this);

                Refresh();
            }
        }

        /// <summary>
        /// Joins origin username, session id and origin address with no separator; for example
        /// "dev", 10 and 5 give "dev105".
        /// </summary>
        private static unsafe string GetGuid(dante_sdp_descriptor* sdpDescriptor)
        {
            string username = new string(Module1.dante_sdp_get_origin_username(sdpDescriptor));
            UInt64 sessionId = Module1.dante_sdp_get_session_id(sdpDescriptor);
            UInt32 addr = Module1.dante_sdp_get_origin_addr(sdpDescriptor);
            return new StringBuilder().Append(username).Append(sessionId).Append(addr).ToString();
        }

        /// <summary>
        /// Returns early when the SDP is already invalidated, so a repeated call adds nothing to
        /// InvalidatedInstances. The SDP is added to the list before it is deregistered, so if
        /// Deregister fails the exception leaves it listed with its handle still set.
        /// </summary>
        internal override void Invalidate()
        {
            lock (m_dapiResourceIdLock)
            {
                if (IsInvalidated)
                {
                    return;
                }

                InvalidatedInstances.Add(this);

                if (!Sdp.Instances.Deregister(m_dapiResourceId))
                {
                    throw new System.ApplicationException("SDP has been invalidated but deregistration failed.");
                }

                // IsInvalidated checks for this zero handle, so later Refresh calls do nothing.
                m_dapiResourceId = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Builds a new GUID, session object and media list from the descriptor each time. Because
        /// a new list is created, copies already handed out by Medias are not affected.
        /// </summary>
        internal unsafe override void Refresh()
        {
            lock (m_dapiResourceIdLock)
            {
                if (IsInvalidated)
                {
                    return;
                }

                dante_sdp_descriptor* sdpDescriptor = GetDanteSdpDescriptor();
                m_guid = GetGuid(sdpDescriptor);

                m_sessionData = new SessionData(sdpDescriptor);
                m_mediaDatas = new List<MediaData>();

                byte media = 0;
                // The count is read from the native descriptor on every pass; indexes run from 0
                // to count minus 1, and each index becomes one MediaData.
                while (media < Module1.dante_sdp_get_group_mdesc_count(sdpDescriptor))
                {
                    m_mediaDatas.Add(new MediaData(sdpDescriptor, media)); 
                    media++;
                }
            }
        }
    }
}

namespace DanteFacade
{
    /// <summary>
    /// Same locking and snapshot scheme as BrowserRegistry, for Sdp objects, with Deregister added
    /// so an entry can move to a new handle or be dropped on invalidation.
    /// </summary>
    class SdpRegistry
    {
        private Dictionary<IntPtr, Browsing.Sdp> m_instances = new Dictionary<IntPtr, Browsing.Sdp>();

        public Browsing.Sdp Get(IntPtr key)
        {
            lock (m_instances)
            {
                if (m_instances.ContainsKey(key))
                    return m_instances[key];
            }
            return null;
        }

        public Browsing.Sdp[] All
        {
            get
            {
                Browsing.Sdp[] all;

                lock (m_instances)
                {
                    Dictionary<IntPtr, Browsing.Sdp>.ValueCollection instances = m_instances.Values;
                    all = new Browsing.Sdp[instances.Count];
                    int i = 0;
                    foreach (Browsing.Sdp instance in instances)
                    {
                        all[i++] = instance;
                    }
                }

                return all;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Register(IntPtr key, Browsing.Sdp value)
        {
            lock (m_instances)
            {
                if (m_instances.ContainsKey(key))
                    return false;
                m_instances.Add(key, value);
            }

            return true;
        }

        /// <summary>
        /// Returns false for an unknown key. Invalidate turns that result into an exception, while
        /// ReplaceDapiResourceId does not use it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Deregister(IntPtr key)
        {
            lock (m_instances)
            {
                if (!m_instances.ContainsKey(key))
                    return false;
                m_instances.Remove(key);
            }

            return true;
        }
    }
}
