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

        protected unsafe bool SystemOptionsValid
        {
            get { return Module1.cmm_client_get_system_options((cmm_client*)m_id.ToPointer()) != null; }
        }

        protected unsafe bool SystemStateValid
        {
            get { return Module1.cmm_client_get_system_state((cmm_client*)m_id.ToPointer()) != null; }
        }

        /// <summary>Asks the manager to use the named interfaces, primary first.</summary>
        protected unsafe bool SetActiveInterfaces(string[] interfaceNames)
        {
            uint ret;
            using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
            {
                sbyte*[] names = new sbyte*[interfaceNames.Length];
                for (int i = 0; i < names.Length; ++i)
                {
                    names[i] = context.marshal_as(interfaceNames[i]);
                }
                fixed (sbyte** namesPointer = names)
                {
                    ret = Module1.cmm_client_set_active_interfaces((cmm_client*)m_id.ToPointer(), namesPointer, (ushort)names.Length);
                }
            }
            if (ret != 0)
            {
                s_traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to request active interfaces: {0}", Module1.ResultToString((Result)ret));
            }
            return ret == 0;
        }

        /// <summary>True while a requested config has not yet become the manager's current config.</summary>
        protected unsafe bool HasPendingConfigurationChange()
        {
            return Module1.cmm_client_has_pending_config_change((cmm_client*)m_id.ToPointer()) != 0;
        }
    }
}
