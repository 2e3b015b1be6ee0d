using DanteFacade;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet
{
    /// <summary>
    /// The environment for running a Dante Runtime.
    /// </summary>
    public class DapiEnvironment : DanteFacade.DapiEnvironment
    {
        internal DapiEnvironment()
        {
        }
    }
}

namespace PRIRORA.DanteDotNet
{
    public sealed class DeviceConnection
    {
        DanteFacade.ConMon.NetworkInterfaceStatus status;
        string _localHostInterfaceName;

        /// <summary>
        /// Create a connection between two devices.
        /// </summary>
        /// <param name="localHostInterfaceName">The name of the Dante network interface on the host</param>
        /// <param name="remoteInterfaceStatus">The status of the remote (device) interface. 
        /// Specify a <c>null</c> value to indicate an unspecified state.</param>
        public DeviceConnection(string localHostInterfaceName, DanteFacade.ConMon.NetworkInterfaceStatus remoteInterfaceStatus = null)
        {
            LocalHostInterfaceName = localHostInterfaceName;
            // A null status is stored as None so RemoteInterfaceStatus is never null.
            RemoteInterfaceStatus = remoteInterfaceStatus ?? DanteFacade.ConMon.NetworkInterfaceStatus.None;
        }

        /// <summary>
        /// Name of the local interface.
        /// </summary>
        public string LocalHostInterfaceName
        {
            get { return _localHostInterfaceName; }
            private set { _localHostInterfaceName = value; }
        }

        /// <summary>
        /// The address of the remote (device) interface.
        /// </summary>
        public System.Net.IPAddress RemoteEndpoint
        {
            get { return status.IpAddress; }
        }

        /// <summary>
        /// Status of the remote interface.
        /// </summary>
        public DanteFacade.ConMon.NetworkInterfaceStatus RemoteInterfaceStatus
        {
            get { return status; }
            // Assigning null asserts; callers must pass NetworkInterfaceStatus.None for an
            // unspecified state.
            internal set { PriroraAssert.Assert(value != null, "value is null"); status = value; }
        }
    }
}
