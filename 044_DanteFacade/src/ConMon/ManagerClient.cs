/*
 * Wraps a native CMM client, held only as a pointer in m_id, and turns its queries into managed
 * values and trace output. Every state-dependent member first reads ConnectionState, and that read
 * compares the native state with m_lastKnownConnectionState and fires HandleConnectionStateChanged
 * on a change, so plain getters can raise the callback. Interface lists, the network limit and the
 * summary return fallbacks (null, 0 or fixed text) when not connected. Native events reach
 * ProcessEventCallback as a bitmask that drives the same state check and the options handler.
 * Dispose runs ManagedTearDown, which disconnects, leaves the static registry and frees the native
 * client.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using msclr.interop;

namespace DanteFacade.ConMon
{
    /// <summary>
    /// Facade for ConMon API's CMM Client.
    /// </summary>
    public partial class ManagerClient : IDisposable
    {
        /// <summary>
        /// Order matters: the disconnect runs while the native client still exists, and the
        /// registry entry is removed before the native object is terminated and deleted, after
        /// which m_id must not be used. Reading ConnectionState here can itself fire
        /// HandleConnectionStateChanged.
        /// </summary>
        unsafe private void ManagedTearDown()
        {
            cmm_client* client = (cmm_client*)m_id.ToPointer();

            if (ConMonManagerClientConnectionState.Connected == ConnectionState)
            {
                ClientDisconnect();
            }
            ManagerClient.Instances.Deregister(m_id);
            Module1.cmm_client_terminate(client);
            Module1.cmm_client_delete(client);
        }

        /// <summary>
        /// Builds a two-line header followed by the multi-line interface summary. When
        /// disconnected, MaxDanteNetworks gives 0 and the summary reads "Not ready", and each of
        /// them also traces an error.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            var connectionStateStr = Module1.ConnectionStateToString((cmm_connection_state_t)ConnectionState);
            var managerVersion = ManagerVersion;

            str.Append("Dante CMM Client \"").Append(m_processName).Append("\" [").Append(connectionStateStr).AppendLine("]")
                .Append("Manager v").Append(managerVersion)
                .Append(", max networks: ").Append(MaxDanteNetworks).AppendLine()
                .Append(GetInterfacesSummary(false));

            return str.ToString();
        }

        /// <summary>
        /// One trace source shared by all instances. It starts null and the members below call it
        /// directly, so SetTrace must run before any of them is used.
        /// </summary>
        internal static TraceSource Trace
        {
            get { return s_traceSource; }
        }

        protected static void SetTrace(TraceSource traceSource)
        {
            s_traceSource = traceSource;
        }

        /// <summary>
        /// Returns the current Manager connection state
        /// </summary>
        /// <remarks>
        /// Conditions that will trigger the HandleConnectionStateChanged callback:
        ///    (1) Manager client is asked to connect
        ///    (2) TCP connection to Manager server successful
        ///    (3) CMM successfully tranceives messages with Manager server
        ///    (4) Manager announces second hello
        ///    (5) Manager instance becomes unreachable
        /// </remarks>
        protected unsafe ConMonManagerClientConnectionState ConnectionState
        {
            // Each read asks the native client afresh and passes the result through
            // CheckForConnectionStateChanged, so the getter has a side effect: the first read that
            // sees a new state triggers HandleConnectionStateChanged. The cast relies on the
            // managed enum using the native values.
            get
            {
                cmm_connection_state_t state_t = Module1.cmm_client_get_connection_state((cmm_client*)m_id.ToPointer());
                ConMonManagerClientConnectionState state = ((ConMonManagerClientConnectionState)state_t);
                CheckForConnectionStateChanged(state);
                return state;
            }
        }

        protected bool IsConnected
        {
            get { return (ConMonManagerClientConnectionState.Connected == ConnectionState); }
        }

        /// <summary>
        /// Obtain the Maximum number of primary/secondary that can be configured based 
        /// upon the current Dante Manager licensing.
        /// </summary>
        /// <remarks>
        /// Conditions that can trigger the HandleOptionsChanged callback:
        ///    (a) The Manager licensing is changed and communicated to the CMM
        /// </remarks>
        protected unsafe ushort MaxDanteNetworks
        {
            get
            {
                // Returns 0 both when not connected and when the native info is unavailable, so
                // callers cannot tell these cases apart from the value alone.
                if (ConMonManagerClientConnectionState.Connected != ConnectionState)
                {
                    s_traceSource.TraceEvent(TraceEventType.Error, 0, "Unable to get max dante networks when disconnected");
                    return 0;
                }

                cmm_info* info = Module1.cmm_client_get_system_info((cmm_client*)m_id.ToPointer());
                if (null == info)
                {
                    s_traceSource.TraceEvent(TraceEventType.Error, 0, "{0} - info null", "DanteFacade::ConMon::ManagerClient::MaxDanteNetworks::get");
                    return 0;
                }

                return Module1.cmm_info_max_dante_networks(info);
            }
        }

        /// <summary>
        /// Returns the available Network Interfaces that can be configured
        /// dependent upon the chosen ConMonDeviceType and current Dante Manager licensing.
        /// </summary>
        /// <remarks>
        /// Conditions that can trigger the HandleOptionsChanged callback:
        ///    (a) The Manager licensing is changed and communicated to the CMM
        /// </remarks>
        protected unsafe List<ManagerInterface> AvailableInterfaces
        {
            get
            {
                List<ManagerInterface> availableInterfaces = null;

                // Returns null, not an empty list, when disconnected or when the native options
                // are missing; a connected client whose options list no interfaces gives an empty
                // list. The ushort cast in the loop cannot overflow because count came from a
                // ushort.
                if (ConMonManagerClientConnectionState.Connected != ConnectionState)
                {
                    s_traceSource.TraceEvent(TraceEventType.Error, 0, "Unable to get available interfaces when disconnected");
                    return availableInterfaces;
                }

                cmm_options* options = Module1.cmm_client_get_system_options((cmm_client*)m_id.ToPointer());
                if (null == options)
                {
                    s_traceSource.TraceEvent(TraceEventType.Error, 0, "{0} - system options null", "DanteFacade::ConMon::ManagerClient::AvailableInterfaces::get");
                    return availableInterfaces;
                }

                ushort numIfaces = Module1.cmm_options_num_interfaces(options);
                int count = numIfaces;

                availableInterfaces = new List<ManagerInterface>(count);
                for (int i = 0; i < count; ++i)
                {
                    cmm_interface* iface = Module1.cmm_options_interface_at_index(options, (ushort)i);
                    availableInterfaces.Add(MakeManagerInterface(iface));
                }

                return availableInterfaces;
            }
        }

        /// <summary>
        /// Gets the configured (primary and secondary) network interfaces currently configured in the Dante Manager.
        /// </summary>
        protected unsafe List<ManagerInterface> ConfiguredInterfaces
        {
            get
            {
                List<ManagerInterface> configuredInterfaces = null;

                // Walks system state, then the current config, then its interfaces, and any
                // missing link yields null. List order matters: GetInterfacesSummary tags index 0
                // as primary and index 1 as secondary.
                if (ConMonManagerClientConnectionState.Connected != ConnectionState)
                {
                    s_traceSource.TraceEvent(TraceEventType.Error, 0, "Unable to get configured interfaces when disconnected");
                    return configuredInterfaces;
                }

                cmm_state* state = Module1.cmm_client_get_system_state((cmm_client*)m_id.ToPointer());
                if (null == state)
                {
                    s_traceSource.TraceEvent(TraceEventType.Error, 0, "{0} - system state null", "DanteFacade::ConMon::ManagerClient::ConfiguredInterfaces::get");
                    return configuredInterfaces;
                }

                cmm_config* config = Module1.cmm_state_get_current_config(state);
                if (null == config)
                {
                    s_traceSource.TraceEvent(TraceEventType.Error, 0, "{0} - system config null", "DanteFacade::ConMon::ManagerClient::ConfiguredInterfaces::get");
                    return configuredInterfaces;
                }

                ushort numIfaces = Module1.cmm_config_num_interfaces(config);
                int count = numIfaces;

                configuredInterfaces = new List<ManagerInterface>(count);
                for (int i = 0; i < count; ++i)
                {
                    cmm_interface* iface = Module1.cmm_config_interface_at_index(config, (ushort)i);
                    configuredInterfaces.Add(MakeManagerInterface(iface));
                }

                return configuredInterfaces;
            }
        }

        /// <summary>
        /// Gets the summary of available interfaces, marking which are the primary and secondary.
        /// </summary>
        protected string GetInterfacesSummary(bool singleLine)
        {
            if (ConMonManagerClientConnectionState.Connected != ConnectionState)
            {
                s_traceSource.TraceEvent(TraceEventType.Error, 0, "Unable to get interfaces summary when disconnected");
                return "Not ready";
            }

            List<ManagerInterface> availableIfaces = this.AvailableInterfaces;

            if ((null == availableIfaces) || (0 == availableIfaces.Count))
            {
                return "No interfaces";
            }

            // This list may be null; a null list tags no interface below.
            List<ManagerInterface> configuredIfaces = this.ConfiguredInterfaces;

            StringBuilder str = new StringBuilder();
            // Example: available A, B, C with configured B, A gives "[A [secondary]] [B [primary]]
            // [C] " in single-line form. Every entry ends with a space or a newline, so the text
            // carries a trailing separator.
            foreach (ManagerInterface iface in availableIfaces)
            {
                str.Append("[").Append(iface.ToString());

                // IndexOf matches through ManagerInterface.Equals, which compares description
                // strings; entries past index 1 get no tag.
                int index = (null == configuredIfaces) ? -1 : configuredIfaces.IndexOf(iface);
                switch (index)
                {
                    case 0:
                        str.Append(" [primary]");
                        break;
                    case 1:
                        str.Append(" [secondary]");
                        break;
                }
                str.Append("]");

                if (singleLine)
                {
                    str.Append(" ");
                }
                else
                {
                    str.AppendLine();
                }
            }

            return str.ToString();
        }

        protected unsafe bool HasActiveRequest()
        {
            uint ret = Module1.cmm_client_has_active_request((cmm_client*)m_id.ToPointer());

            // Any nonzero native result means a request is pending.
            return (0 != ret);
        }

        /// <summary>
        /// Returns true when nothing was pending or when the cancel call returned 0. It returns
        /// false only when a pending request failed to cancel, and the result code is traced as
        /// text.
        /// </summary>
        protected unsafe bool CancelActiveRequest()
        {
            cmm_client* client = (cmm_client*)m_id.ToPointer();
            if (0 != Module1.cmm_client_has_active_request(client))
            {
                s_traceSource.TraceEvent(TraceEventType.Information, 0, "Cancelling request to set Dante CMM system config.");
                uint ret = Module1.cmm_client_cancel_active_request(client);
                if (0 != ret)
                {
                    string str = Module1.ResultToString((Result)ret);
                    s_traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to cancel request to set system config: {0}", str);
                    return false;
                }
            }

            return true;
        }

        unsafe internal void ProcessEventCallback(cmm_client_event_info_t* eventInfo)
        {
            // The first int of the native event info is read as a bitmask of changes. For example,
            // 10 has both bit 2 (connection state) and bit 8 (options) set, so both branches run.
            int changes = *(int*)eventInfo;
            if (0 != (changes & ConnectionStateChangedFlag))
            {
                ConMonManagerClientConnectionState state = (ConMonManagerClientConnectionState)Module1.cmm_client_get_connection_state((cmm_client*)m_id.ToPointer());
                CheckForConnectionStateChanged(state);
            }

            // Options changes are dropped unless connected. This ConnectionState read can fire the
            // state callback too, but not twice for the same state, because the stored state was
            // already updated above.
            if (ConMonManagerClientConnectionState.Connected == ConnectionState)
            {
                if (0 != (changes & OptionsChangedFlag))
                {
                    HandleOptionsChanged();
                }
            }
        }

        protected bool ClientConnect()
        {
            s_traceSource.TraceEvent(TraceEventType.Information, 0, "Connecting client.");
            unsafe
            {
                uint ret = Module1.cmm_client_connect((cmm_client*)m_id.ToPointer());
                // Only a zero native result counts as success; any other code is turned into text
                // for the error trace.
                if (0 != ret)
                {
                    string str = Module1.ResultToString((Result)ret);
                    s_traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Error connecting CMM Client: {0}", str));
                    return false;
                }
            }

            return true;
        }

        protected void ClientDisconnect()
        {
            s_traceSource.TraceEvent(TraceEventType.Information, 0, "Disconnecting client.");

            unsafe
            {
                // The native result is not checked; any resulting state change is reported by the
                // next ConnectionState read or event callback that sees it.
                Module1.cmm_client_disconnect((cmm_client*)m_id.ToPointer());
            }
        }

        /// <summary>
        /// Called when the Manager Connection State has changed
        /// </summary>
        protected virtual void HandleConnectionStateChanged(ConMonManagerClientConnectionState oldState, ConMonManagerClientConnectionState newState)
        {
            // Override point for state transitions. It runs on whichever thread reads
            // ConnectionState or delivers the event callback, once for each change detected.
            s_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Connection state is now {0}.", newState);
        }

        private unsafe cmm_client* ConMonManagerClient
        {
            get { return (cmm_client*)m_id.ToPointer(); }
        }

        private void CheckForConnectionStateChanged(ConMonManagerClientConnectionState currentState)
        {
            ConMonManagerClientConnectionState lastKnownState = m_lastKnownConnectionState;
            if (lastKnownState != currentState)
            {
                // The stored state is updated before the handler runs, so a handler that reads
                // ConnectionState again sees no change and does not re-enter.
                m_lastKnownConnectionState = currentState;
                HandleConnectionStateChanged(lastKnownState, currentState);
            }
        }

        private unsafe void HandleOptionsChanged()
        {
            cmm_options* options = Module1.cmm_client_get_system_options((cmm_client*)m_id.ToPointer());
            // A null options pointer is only traced; the readiness check below decides whether the
            // single-line summary gets logged.
            if (null == options)
            {
                s_traceSource.TraceEvent(TraceEventType.Error, 0, "System options null");
            }

            if ((ConMonManagerClientConnectionState.Connected == ConnectionState) && (SystemOptionsValid && SystemStateValid))
            {
                s_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Options changed; interfaces now: {0}.", GetInterfacesSummary(true));
            }
            else
            {
                s_traceSource.TraceEvent(TraceEventType.Verbose, 0, "Options changed but Client not ready.");
            }
        }

        private void HandleStateChanged()
        {
        }

        private void HandleProcessChanged()
        {
        }

        private void HandleRequestCompleted()
        {
        }

        //---------
        // IDisposable Patter Implementation
        protected virtual void Dispose(bool disposing)
        {
            // Teardown runs only on an explicit Dispose; with disposing false nothing is released.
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

        /// <summary>
        /// Bit masks tested against the first int of the native event info in ProcessEventCallback.
        /// </summary>
        private const int ConnectionStateChangedFlag = 2;
        private const int OptionsChangedFlag = 8;

        static TraceSource s_traceSource = null;
        /// <summary>
        /// Shared by all instances and keyed by the native client pointer; ManagedTearDown removes
        /// the entry.
        /// </summary>
        internal static ManagerClientRegistry Instances = new ManagerClientRegistry();

        /// <summary>
        /// Process name shown in ToString.
        /// </summary>
        private string m_processName;
        private msclr.interop.marshal_context m_marshalContext;
        private unsafe sbyte* m_processNameChars;
        /// <summary>
        /// Native cmm_client pointer kept as an IntPtr. Every native call casts it back, and it
        /// also serves as the registry key.
        /// </summary>
        private IntPtr m_id;
        private volatile bool m_running = false;
        private volatile bool m_aborted = false;

        /// <summary>
        /// Holds the enum's default value until the first state read, and only
        /// CheckForConnectionStateChanged changes it.
        /// </summary>
        private ConMonManagerClientConnectionState m_lastKnownConnectionState;
    }
}
