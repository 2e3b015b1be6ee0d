using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;

namespace DanteFacade.Domains
{
    /// <summary>
    /// Represents a Dante Domain unique identifier (UUID).
    /// </summary>
    public partial class DanteDomainUuid : ByteArrayId
    {
        unsafe internal dante_domain_uuid* ToDapiDanteDomainUuid(dante_domain_uuid* uuid)
        {
            // Writes the 16 UUID bytes into caller-owned memory and returns the same pointer, so
            // the caller controls its lifetime.
            CopyToUnmanagedArray((byte*)uuid, 16);
            return uuid;
        }

        public static DanteDomainUuid AdHoc;
        public static DanteDomainUuid None;
    }

    /// <summary>
    /// Encapsulates information that identifies a Dante domain
    /// uuid and its access control policy.
    /// </summary>
    public class DanteDomainInfo : IEquatable<DanteDomainInfo>
    {
        /// <summary>
        /// Indicates whether this DanteDomainInfo represents an adhoc Dante domain.
        /// </summary>
        public bool IsAdHocDomain
        {
            get { return m_uuid.IsAdHocDomainUuid; }
        }

        /// <summary>
        /// Indicates whether this DanteDomainInfo represents a managed Dante domain.
        /// </summary>
        public bool IsManagedDomain
        {
            get { return m_uuid.IsManagedDomainUuid; }
        }

        public DanteDomainUuid Uuid
        {
            get { return m_uuid; }
        }

        public DanteAccessPolicy AccessControlPolicySummary
        {
            get { return m_accessControlPolicySummary; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public string ClockSubdomainName
        {
            get { return m_clockSubdomainName; }
        }

        public string Role
        {
            get { return m_role; }
        }

        /// <summary>
        /// All five fields must match; name, clock subdomain name and role must be non-null, as
        /// Equals is called on them.
        /// </summary>
        public virtual bool Equals(DanteDomainInfo other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (!m_uuid.Equals(other.m_uuid)) { return false; }
            if (m_accessControlPolicySummary != other.m_accessControlPolicySummary) { return false; }
            if (!m_name.Equals(other.m_name)) { return false; }
            if (!m_clockSubdomainName.Equals(other.m_clockSubdomainName)) { return false; }
            if (!m_role.Equals(other.m_role)) { return false; }

            return true;
        }

        public override bool Equals(object obj)
        {
            // Exact type match is required, so an instance of a derived type is never equal to a
            // base instance.
            if (ReferenceEquals(obj, null) || obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((DanteDomainInfo)obj);
        }

        public override int GetHashCode()
        {
            // Each step multiplies the previous hash by 397 and XORs the next field; overflow
            // wraps silently in unchecked context.
            int h = m_uuid.GetHashCode(); // UUID influences more bits
            // Must use the same fields as Equals so equal infos hash equally.
            h = ((int)m_accessControlPolicySummary) ^ h * 397;
            h = (m_name.GetHashCode()) ^ h * 397;
            h = (m_clockSubdomainName.GetHashCode()) ^ h * 397;
            h = (m_role.GetHashCode()) ^ h * 397;

            return h;
        }

        private DanteDomainUuid m_uuid;

        private DanteAccessPolicy m_accessControlPolicySummary;
        private string m_name;
        private string m_clockSubdomainName;
        private string m_role;
    }

    /// <summary>
    /// Represents a thread safe synchronous request delivered to DomainHandler
    /// </summary>
    public class DomainHandlerRequest : RequestWithCallback<DomainHandlerRequest>
    {
    }

    /// <summary>
    /// Represents a thread safe synchronous request delivered to DomainHandler's thread
    /// to set a manual "Dante Domain Manager" (DDM) or Proxy (v3.3.0 and above).
    /// </summary>
    public class SetManualDdmRequest : RequestWithCallback<SetManualDdmRequest>
    {
        public SetManualDdmRequest(string hostnameOrIpAddress, UInt16 port)
        {
            m_hostnameOrIpAddress = hostnameOrIpAddress;
            m_port = port;
        }

        /// <summary>
        /// Hostname or IP Address of the Dante Domain Manager.
        /// </summary>
        public string HostnameOrIpAddress
        {
            get { return m_hostnameOrIpAddress; }
        }

        public UInt16 Port
        {
            get { return m_port; }
        }

        private string m_hostnameOrIpAddress;
        private UInt16 m_port;
    }

    /// <summary>
    /// Represents a thread safe asynchronous request delivered to DomainHandler's thread
    /// to fetch the current hostname or IP address and port.
    /// </summary>
    public class GetAddressRequest : RequestWithCallback<GetAddressRequest>
    {
        public GetAddressRequest()
        {
            // Empty host and port 0 mean no address has been filled in yet.
            m_hostnameOrIpAddress = string.Empty;
            m_port = 0;
        }

        /// <summary>
        /// Hostname or IP Address of the Dante Domain Manager.
        /// </summary>
        public string HostnameOrIpAddress
        {
            get { return m_hostnameOrIpAddress; }
        }

        /// <summary>
        /// Sets the hostname or ip address for this instance.
        /// </summary>
        internal void SetHostnameOrIpAddress(string hostnameOrIpAddress)
        {
            m_hostnameOrIpAddress = hostnameOrIpAddress;
        }

        public UInt16 Port
        {
            get { return m_port; }
        }

        /// <summary>
        /// Sets the port number for this instance.
        /// </summary>
        internal void PriroraSetPort(UInt16 port)
        {
            m_port = port;
        }

        private string m_hostnameOrIpAddress;
        private UInt16 m_port;
    }

    /// <summary>
    /// Represents a thread safe asynchronous request delivered to DomainHandler's thread
    /// to initiate a connection with the given credentials.
    /// </summary>
    public class InitiateConnectionRequest : RequestWithCallback<InitiateConnectionRequest>
    {
        public InitiateConnectionRequest(string username, string password)
        {
            m_username = username;
            m_password = password;
        }

        /// <summary>
        /// Username credential.
        /// </summary>
        public string Username
        {
            get { return m_username; }
        }

        /// <summary>
        /// Password credential.
        /// </summary>
        public string Password
        {
            get { return m_password; }
        }

        private string m_username;
        private string m_password;
    }

    /// <summary>
    /// Represents a thread safe synchronous request delivered to DomainHandler's thread
    /// to fetch the Dante domain data captured by DomainHandler.
    /// </summary>
    public class GetDomainDataRequest : RequestWithCallback<GetDomainDataRequest>
    {
        public GetDomainDataRequest()
        {
            // Stays null until SetDomainData is called, so null means no data was delivered.
            m_domainData = null;
        }

        public List<DanteDomainInfo> DomainData
        {
            get { return m_domainData; }
        }

        internal void SetDomainData(List<DanteDomainInfo> domainData)
        {
            m_domainData = domainData;
        }

        private List<DanteDomainInfo> m_domainData;
    }

    public class GetCurrentDomainInfoRequest : RequestWithCallback<GetCurrentDomainInfoRequest>
    {
        public GetCurrentDomainInfoRequest()
        {
            // Null until SetCurrentDomainInfo is called.
            m_currentDomainInfo = null;
        }

        public DanteDomainInfo CurrentDomainInfo
        {
            get { return m_currentDomainInfo; }
        }

        internal void SetCurrentDomainInfo(DanteDomainInfo domainInfo)
        {
            m_currentDomainInfo = domainInfo;
        }

        private DanteDomainInfo m_currentDomainInfo;
    }

    public class SetCurrentDomainRequest : RequestWithCallback<SetCurrentDomainRequest>
    {
        public SetCurrentDomainRequest(DanteDomainUuid domainUuid)
        {
            // Selecting by UUID leaves the name empty.
            m_domainName = string.Empty;
            m_domainUuid = domainUuid;
        }

        public SetCurrentDomainRequest(string domainName)
        {
            m_domainName = domainName;
            // Selecting by name sets the UUID to None, the shared static value.
            m_domainUuid = DanteDomainUuid.None;
        }

        public string DomainName
        {
            get { return m_domainName; }
        }

        public DanteDomainUuid DomainUuid
        {
            get { return m_domainUuid; }
        }

        private string m_domainName;
        private DanteDomainUuid m_domainUuid;
    }

    public class QueryWritePermissionRequest : RequestWithCallback<QueryWritePermissionRequest>
    {
        public QueryWritePermissionRequest(
            DanteCapability capability,
            string deviceName)
        {
            m_capability = capability;
            m_deviceName = deviceName;
            // Defaults to false, so an unanswered query reports no permission.
            m_hasWritePermission = false;
        }

        public DanteCapability Capability
        {
            get { return m_capability; }
        }

        public string DeviceName
        {
            get { return m_deviceName; }
        }

        public bool HasWritePermission
        {
            get { return m_hasWritePermission; }
        }

        internal void SetHasWritePermission(bool value)
        {
            m_hasWritePermission = value;
        }

        private DanteCapability m_capability;
        private string m_deviceName;
        private bool m_hasWritePermission;
    }

    /// <summary>
    /// Abstract base class for DomainHandler representing a CMF Domain handler instance.
    /// </summary>
    public abstract partial class DomainHandler : IDisposable
    {
        /// <summary>
        /// Makes the native domain handler and registers it under its handle.
        /// </summary>
        protected unsafe DomainHandler(DapiEnvironment dapiEnvironment)
        {
            if (dapiEnvironment == null)
            {
                throw new ArgumentNullException("dapiEnvironment");
            }
            m_id = new IntPtr(Module1.dante_domain_handler_new(dapiEnvironment.Dapi));
            if (m_id == IntPtr.Zero)
            {
                throw new ApplicationException("Failed to create Dante domain handler.");
            }
            Instances.Register(m_id, this);
            CheckForStateChanged();
        }

        /// <summary>
        /// The handler's state as the native handler reports it now.
        /// </summary>
        public DomainHandlerState State
        {
            get { return CheckForStateChanged(); }
        }

        protected DomainHandlerState LastKnownState
        {
            get { return m_lastKnownState; }
        }

        protected virtual void HandleStateChanged(DomainHandlerState oldState, DomainHandlerState newState)
        {
            s_traceSource.TraceEvent(TraceEventType.Information, 0, "State changed from {0} to {1}", oldState, newState);
        }

        protected virtual void HandleDomainDataChanged()
        {
            s_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Domain data changed");
        }

        internal unsafe dante_domain_handler* DanteDomainHandler
        {
            get { return (dante_domain_handler*)m_id.ToPointer(); }
        }

        private unsafe DomainHandlerState CheckForStateChanged()
        {
            // Polls the native handler and updates the stored state, firing HandleStateChanged on
            // any difference.
            DomainHandlerState current = (DomainHandlerState)Module1.dante_domain_handler_get_state((dante_domain_handler*)m_id.ToPointer());

            DomainHandlerState lastKnownState = m_lastKnownState;
            if (lastKnownState != current)
            {
                m_lastKnownState = current;
                HandleStateChanged(lastKnownState, current);
            }

            return current;
        }

        /// <summary>
        /// Destructs resources
        /// </summary>
        private unsafe void ManagedTearDown()
        {
            // Fresh state decides cleanup: discovery is stopped, a connecting or connected handler
            // is disconnected, and other states need neither.
            DomainHandlerState state = CheckForStateChanged();
            if (DomainHandlerState.Discovering == state)
            {
                Module1.dante_domain_handler_stop_discovery((dante_domain_handler*)m_id.ToPointer());
            }
            else if ((DomainHandlerState.Connecting == state) || (DomainHandlerState.Connected == state))
            {
                Module1.dante_domain_handler_disconnect((dante_domain_handler*)m_id.ToPointer());
            }

            // Deregistered last; unlike the client teardown, the native handler is not deleted
            // here.
            DomainHandler.Instances.Deregister(m_id);
        }

        protected static void SetTrace(System.Diagnostics.TraceSource traceSource)
        {
            s_traceSource = traceSource;
        }

        internal static System.Diagnostics.TraceSource Trace
        {
            get { return s_traceSource; }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ManagedTearDown();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        static TraceSource s_traceSource = null;
        internal static DomainHandlerRegistry Instances = new DomainHandlerRegistry();

        private IntPtr m_id;
        private DomainHandlerState m_lastKnownState;
    }
}
