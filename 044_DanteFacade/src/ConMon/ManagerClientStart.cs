using System;

namespace DanteFacade.ConMon
{
    public partial class ManagerClient
    {
        /// <summary>
        /// Makes the native manager client for this process and registers it under its handle.
        /// </summary>
        protected unsafe ManagerClient(DapiEnvironment dapiEnvironment, string processName)
        {
            if (dapiEnvironment == null)
            {
                throw new ArgumentNullException("dapiEnvironment");
            }
            m_processName = processName;
            m_marshalContext = new msclr.interop.marshal_context();
            m_processNameChars = m_marshalContext.marshal_as(processName);
            m_id = new IntPtr(Module1.cmm_client_new(dapiEnvironment.Dapi, m_processNameChars));
            m_lastKnownConnectionState = ConMonManagerClientConnectionState.Initialised;
            ManagerClient.Instances.Register(m_id, this);
        }

        protected unsafe Version ManagerVersion
        {
            get
            {
                dante_version* version = Module1.cmm_client_get_manager_version((cmm_client*)m_id.ToPointer());
                return version != null ? new Version(*version) : Version.Null;
            }
        }

        private static unsafe ManagerInterface MakeManagerInterface(cmm_interface* iface)
        {
            sbyte* name = Module1.cmm_interface_get_name(iface);
            return new ManagerInterface(name != null ? new string(name) : string.Empty, Module1.cmm_interface_get_index(iface), Module1.cmm_interface_get_mac_address(iface));
        }

        private unsafe bool SystemOptionsValid()
        {
            return Module1.cmm_client_get_system_options((cmm_client*)m_id.ToPointer()) != null;
        }

        private unsafe bool SystemStateValid()
        {
            return Module1.cmm_client_get_system_state((cmm_client*)m_id.ToPointer()) != null;
        }
    }
}
