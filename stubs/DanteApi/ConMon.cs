// Stand-in for the native ConMon client API (conmon_client and its messages and subscriptions)
// and the CMM manager client API (cmm_client). A client connects to nothing: auto-connect moves it
// to connected, and its state changes reach the facade through the runtime.
using System;
using System.Collections.Generic;
using DanteApi;

namespace DanteApi
{
    public unsafe class SimConMonClient
    {
        public SimRuntime Runtime;
        public string Name;
        public int State;                 // 0 no connection, 1 connecting, 2 connected
        public uint RequestLimit = 64;
        public readonly List<IntPtr> PendingRequests = new List<IntPtr>();
        public readonly SimSubscription[] Subscriptions = new SimSubscription[32];
        public readonly bool[] GlobalSubscriptions = new bool[9];
        public ushort ControlMaxBodySize = 1448, MonitoringMaxBodySize = 1448;
        public bool ReceivesControlMessages;
        public readonly HashSet<string> MonitoringRegistrations = new HashSet<string>();
        public uint SentMessages;
        public Action ConnectionStateChanged;
        public readonly NativeCache Cache = new NativeCache();
        public void* Handle;

        public void SetState(int state)
        {
            if (State == state) return;
            State = state;
            Action changed = ConnectionStateChanged;
            if (changed != null) Runtime.Post(changed);
        }
    }

    public unsafe class SimSubscription
    {
        public ushort ChannelType;
        public string DeviceName;
        public int Status = 2;            // resolved
        public uint ConnectionsAvailable = 1;   // bit per network: 1 primary, 2 secondary
        public readonly uint[] Addresses = new uint[2]; // local IPv4 address per network, 0 for none
        public void* Handle;
        public readonly NativeCache Cache = new NativeCache();
    }

    public class SimDomainHandler
    {
        public int State;                 // 0 disabled, 1 discovering, 2 disconnected, 7 error
        public string Host;
        public ushort Port;
        public readonly NativeCache Cache = new NativeCache();
    }

    public unsafe class SimManagerClient
    {
        public string ProcessName;
        public int State;
        public bool ActiveRequest;
    }
}

public abstract unsafe partial class DanteApiNative
{
    static readonly byte[] s_audinate = { 0x41, 0x75, 0x64, 0x69, 0x6e, 0x61, 0x74, 0x65 };

    public static readonly conmon_vendor_id_t* CONMON_VENDOR_ID_AUDINATE =
        (conmon_vendor_id_t*)new NativeCache().Bytes("audinate", s_audinate, 8);

    static SimConMonClient ConMon(conmon_client* client) { return Handles.Get<SimConMonClient>(client); }

    public static conmon_client* conmon_client_new(NativeDapi* dapi, sbyte* name)
    {
        SimRuntime runtime = RuntimeOf(dapi);
        if (runtime == null) return null;
        SimConMonClient c = new SimConMonClient { Runtime = runtime, Name = new string(name) };
        c.Handle = Handles.New(c);
        return (conmon_client*)c.Handle;
    }

    public static void conmon_client_set_connection_state_changed_callback(conmon_client* client, Action callback)
    {
        ConMon(client).ConnectionStateChanged = callback;
    }

    public static void conmon_client_delete(conmon_client* client)
    {
        SimConMonClient c = ConMon(client);
        if (c == null) return;
        foreach (SimSubscription s in c.Subscriptions) if (s != null) Handles.Free(s.Handle);
        Handles.Free(client);
    }

    public static int conmon_client_state(conmon_client* client) { return ConMon(client).State; }

    public static uint conmon_client_auto_connect(conmon_client* client)
    {
        SimConMonClient c = ConMon(client);
        if (c == null) return 3;
        c.SetState(2);
        return 0;
    }

    public static uint conmon_client_request_limit(conmon_client* client) { return ConMon(client).RequestLimit; }

    /// <summary>Limits above 256 are not granted; the limit achieved is returned.</summary>
    public static uint conmon_client_set_request_limit(conmon_client* client, uint limit)
    {
        SimConMonClient c = ConMon(client);
        c.RequestLimit = Math.Min(limit, 256u);
        return c.RequestLimit;
    }

    public static uint conmon_client_requests_pending(conmon_client* client)
    {
        SimConMonClient c = ConMon(client);
        return c == null ? 0 : (uint)c.PendingRequests.Count;
    }

    public static uint conmon_client_request_cancel(conmon_client* client, void* requestId)
    {
        SimConMonClient c = ConMon(client);
        if (c == null) return 3;
        return c.PendingRequests.Remove(new IntPtr(requestId)) ? 0u : 11u;
    }

    public static ushort conmon_client_max_subscriptions(conmon_client* client) { return (ushort)ConMon(client).Subscriptions.Length; }

    public static conmon_client_subscription* conmon_client_subscription_at_index(conmon_client* client, ushort index)
    {
        SimSubscription s = ConMon(client).Subscriptions[index];
        return s == null ? null : (conmon_client_subscription*)s.Handle;
    }

    public static conmon_client_subscription* conmon_client_get_subscription(conmon_client* client, ushort channelType, sbyte* deviceName)
    {
        string name = new string(deviceName);
        foreach (SimSubscription s in ConMon(client).Subscriptions)
        {
            if (s != null && s.ChannelType == channelType && s.DeviceName == name) return (conmon_client_subscription*)s.Handle;
        }
        return null;
    }

    public static ushort conmon_client_subscription_get_channel_type(conmon_client_subscription* subscription)
    {
        return Handles.Get<SimSubscription>(subscription).ChannelType;
    }

    public static sbyte* conmon_client_subscription_get_device_name(conmon_client_subscription* subscription)
    {
        SimSubscription s = Handles.Get<SimSubscription>(subscription);
        return s.Cache.String("name", s.DeviceName);
    }

    public static int conmon_client_subscription_get_rxstatus(conmon_client_subscription* subscription)
    {
        SimSubscription s = Handles.Get<SimSubscription>(subscription);
        return s == null ? 0 : s.Status;
    }

    public static uint conmon_client_subscription_get_connections_available(conmon_client_subscription* subscription)
    {
        SimSubscription s = Handles.Get<SimSubscription>(subscription);
        return s == null ? 0 : s.ConnectionsAvailable;
    }

    public static uint conmon_client_subscription_get_address(conmon_client_subscription* subscription, int network)
    {
        SimSubscription s = Handles.Get<SimSubscription>(subscription);
        return s == null || network < 0 || network >= s.Addresses.Length ? 0 : s.Addresses[network];
    }

    /// <summary>The instance id of the subscribed device, when a device of that name is on the network.</summary>
    public static dante_instance_id* conmon_client_subscription_get_instance_id(conmon_client_subscription* subscription)
    {
        SimSubscription s = Handles.Get<SimSubscription>(subscription);
        SimDevice d = s == null ? null : DanteNetwork.Find(s.DeviceName);
        if (d == null || d.DeviceId == null) return null;
        byte[] bytes = new byte[sizeof(dante_instance_id)];
        Array.Copy(d.DeviceId, bytes, 8);
        bytes[8] = (byte)d.ProcessId;
        bytes[9] = (byte)(d.ProcessId >> 8);
        return (dante_instance_id*)s.Cache.Bytes("instance", bytes, bytes.Length);
    }

    public static int conmon_client_is_subscribed_global(conmon_client* client, ushort channelType)
    {
        bool[] global = ConMon(client).GlobalSubscriptions;
        return channelType < global.Length && global[channelType] ? 1 : 0;
    }

    public static int conmon_client_is_metering_channel_active(conmon_client* client)
    {
        return conmon_client_is_subscribed_global(client, 1);
    }

    public static dante_version* conmon_client_get_server_version(conmon_client* client)
    {
        SimConMonClient c = ConMon(client);
        if (c.State != 2) return null;
        return (dante_version*)c.Cache.Bytes("server", new byte[] { 4, 0, 0, 0 }, 4);
    }

    public static dante_instance_id* conmon_client_get_instance_id(conmon_client* client) { return null; }

    public static sbyte* conmon_client_get_dante_device_name(conmon_client* client)
    {
        SimConMonClient c = ConMon(client);
        return c.Cache.String("device", Environment.MachineName);
    }

    public static sbyte* conmon_client_get_dns_domain_name(conmon_client* client)
    {
        return ConMon(client).Cache.String("dns", "local.");
    }

    public static int conmon_client_get_ddm_is_connected(conmon_client* client) { return 0; }

    public static ushort conmon_client_control_message_max_body_size(conmon_client* client) { return ConMon(client).ControlMaxBodySize; }

    public static ushort conmon_client_monitoring_message_max_body_size(conmon_client* client) { return ConMon(client).MonitoringMaxBodySize; }

    public static uint conmon_client_event_get_flags(conmon_client_event* ev) { return *(uint*)ev; }

    public static conmon_vendor_id_t* conmon_message_head_get_vendor_id(conmon_message_head* head) { return (conmon_vendor_id_t*)head; }

    public static int conmon_vendor_id_equals(conmon_vendor_id_t* a, conmon_vendor_id_t* b)
    {
        for (int i = 0; i < 8; i++) if (((byte*)a)[i] != ((byte*)b)[i]) return 0;
        return 1;
    }

    // Message bodies of the Audinate status messages: clocking status and audio interface.
    public static ushort conmon_audinate_clocking_status_get_clock_source(conmon_message_body_t* body) { return *(ushort*)body; }
    public static uint conmon_audinate_clocking_status_is_clock_preferred(conmon_message_body_t* body) { return ((byte*)body)[2]; }
    public static ushort conmon_audinate_audio_interface_get_chans_per_tdm(conmon_message_body_t* body) { return *(ushort*)body; }
    public static ushort conmon_audinate_audio_interface_get_framing(conmon_message_body_t* body) { return ((ushort*)body)[1]; }
    public static ushort conmon_audinate_audio_interface_get_alignment(conmon_message_body_t* body) { return ((ushort*)body)[2]; }
    public static ushort conmon_audinate_audio_interface_get_channel_mapping(conmon_message_body_t* body) { return ((ushort*)body)[3]; }

    // -------- CMM manager client

    static SimManagerClient Cmm(cmm_client* client) { return Handles.Get<SimManagerClient>(client); }

    public static cmm_client* cmm_client_new(NativeDapi* dapi, sbyte* processName)
    {
        return (cmm_client*)Handles.New(new SimManagerClient { ProcessName = new string(processName) });
    }

    /// <summary>There is no Dante manager here: a connect attempt stays connecting.</summary>
    public static uint cmm_client_connect(cmm_client* client) { Cmm(client).State = 1; return 0; }
    public static void cmm_client_disconnect(cmm_client* client) { Cmm(client).State = 0; }
    public static void cmm_client_terminate(cmm_client* client) { Cmm(client).State = 0; }
    public static void cmm_client_delete(cmm_client* client) { Handles.Free(client); }
    public static cmm_connection_state_t cmm_client_get_connection_state(cmm_client* client) { return (cmm_connection_state_t)Cmm(client).State; }
    public static uint cmm_client_has_active_request(cmm_client* client) { return Cmm(client).ActiveRequest ? 1u : 0u; }
    public static uint cmm_client_cancel_active_request(cmm_client* client) { Cmm(client).ActiveRequest = false; return 0; }
    public static cmm_info* cmm_client_get_system_info(cmm_client* client) { return null; }
    public static cmm_options* cmm_client_get_system_options(cmm_client* client) { return null; }
    public static cmm_state* cmm_client_get_system_state(cmm_client* client) { return null; }
    public static dante_version* cmm_client_get_manager_version(cmm_client* client) { return null; }
    public static ushort cmm_info_max_dante_networks(cmm_info* info) { return 0; }
    public static ushort cmm_options_num_interfaces(cmm_options* options) { return 0; }
    public static cmm_interface* cmm_options_interface_at_index(cmm_options* options, ushort index) { return null; }
    public static cmm_config* cmm_state_get_current_config(cmm_state* state) { return null; }
    public static ushort cmm_config_num_interfaces(cmm_config* config) { return 0; }
    public static cmm_interface* cmm_config_interface_at_index(cmm_config* config, ushort index) { return null; }

    // -------- Domain handler

    // No Dante domain manager exists here: discovery finds none, and connecting to a manual
    // address fails, so the handler is never connected.
    public static int dante_domain_handler_get_state(dante_domain_handler* handler) { return Handles.Get<SimDomainHandler>(handler).State; }
    public static void dante_domain_handler_stop_discovery(dante_domain_handler* handler) { SimDomainHandler h = Handles.Get<SimDomainHandler>(handler); if (h.State == 1) h.State = 0; }
    public static void dante_domain_handler_disconnect(dante_domain_handler* handler) { SimDomainHandler h = Handles.Get<SimDomainHandler>(handler); if (h.State > 1) h.State = 2; }
    public static uint dante_domain_handler_start_discovery(dante_domain_handler* handler) { Handles.Get<SimDomainHandler>(handler).State = 1; return 0; }

    public static uint dante_domain_handler_set_manual_ddm(dante_domain_handler* handler, sbyte* host, ushort port)
    {
        SimDomainHandler h = Handles.Get<SimDomainHandler>(handler);
        if (host == null || port == 0) return 3;  // invalid parameter
        h.Host = new string(host);
        h.Port = port;
        h.State = 2;                               // disconnected, with an address
        return 0;
    }

    public static sbyte* dante_domain_handler_get_ddm_host(dante_domain_handler* handler)
    {
        SimDomainHandler h = Handles.Get<SimDomainHandler>(handler);
        return h.Host == null ? null : h.Cache.String("host", h.Host);
    }

    public static ushort dante_domain_handler_get_ddm_port(dante_domain_handler* handler) { return Handles.Get<SimDomainHandler>(handler).Port; }

    public static uint dante_domain_handler_connect(dante_domain_handler* handler, sbyte* username, sbyte* password)
    {
        SimDomainHandler h = Handles.Get<SimDomainHandler>(handler);
        if (h.Host == null) return 5;              // invalid state: no manager address
        h.State = 7;                               // error: the manager cannot be reached
        return 11;                                 // not found
    }
}

public abstract unsafe partial class DanteApiNative
{
    public static sbyte* cmm_interface_get_name(cmm_interface* iface) { return null; }
    public static int cmm_interface_get_index(cmm_interface* iface) { return -1; }
    public static byte* cmm_interface_get_mac_address(cmm_interface* iface) { return null; }
}

public abstract unsafe partial class DanteApiNative
{
    // A message head: vendor id (8 bytes), source device id (8), type (2), body size (2).
    public static dante_id64* conmon_message_head_get_source_device_id(conmon_message_head* head) { return (dante_id64*)((byte*)head + 8); }
    public static ushort conmon_message_head_get_type(conmon_message_head* head) { return *(ushort*)((byte*)head + 16); }
    public static ushort conmon_message_head_get_body_size(conmon_message_head* head) { return *(ushort*)((byte*)head + 18); }
}

public abstract unsafe partial class DanteApiNative
{
    /// <summary>A domain handler with no Dante domain manager to find: it stays disabled.</summary>
    public static dante_domain_handler* dante_domain_handler_new(NativeDapi* dapi)
    {
        return RuntimeOf(dapi) == null ? null : (dante_domain_handler*)Handles.New(new SimDomainHandler());
    }
}

public abstract unsafe partial class DanteApiNative
{
    static uint Connected(SimConMonClient c) { return c == null ? 3u : c.State != 2 ? 40u /* not connected */ : 0u; }

    /// <summary>Takes a free subscription slot; subscribing again to the same channel is no change.</summary>
    public static uint conmon_client_subscribe(conmon_client* client, ushort channelType, sbyte* deviceName)
    {
        SimConMonClient c = ConMon(client);
        uint result = Connected(c);
        if (result != 0) return result;
        string name = new string(deviceName);
        if (name.Length == 0) return 3;
        if (conmon_client_get_subscription(client, channelType, deviceName) != null) return 0;
        for (int i = 0; i < c.Subscriptions.Length; i++)
        {
            if (c.Subscriptions[i] != null) continue;
            SimSubscription s = new SimSubscription { ChannelType = channelType, DeviceName = name };
            s.Status = DanteNetwork.Find(name) != null ? 2 : 16;
            s.Handle = Handles.New(s);
            c.Subscriptions[i] = s;
            return 0;
        }
        return 6;
    }

    public static uint conmon_client_unsubscribe(conmon_client* client, ushort channelType, sbyte* deviceName)
    {
        SimConMonClient c = ConMon(client);
        uint result = Connected(c);
        if (result != 0) return result;
        string name = new string(deviceName);
        for (int i = 0; i < c.Subscriptions.Length; i++)
        {
            SimSubscription s = c.Subscriptions[i];
            if (s == null || s.ChannelType != channelType || s.DeviceName != name) continue;
            c.Subscriptions[i] = null;
            Handles.Free(s.Handle);
            return 0;
        }
        return 11;
    }

    public static uint conmon_client_subscribe_global(conmon_client* client, ushort channelType, int enable)
    {
        SimConMonClient c = ConMon(client);
        uint result = Connected(c);
        if (result != 0) return result;
        if (channelType >= c.GlobalSubscriptions.Length) return 3;
        c.GlobalSubscriptions[channelType] = enable != 0;
        return 0;
    }

    public static uint conmon_client_register_control_messages(conmon_client* client, int enable)
    {
        SimConMonClient c = ConMon(client);
        uint result = Connected(c);
        if (result == 0) c.ReceivesControlMessages = enable != 0;
        return result;
    }

    public static uint conmon_client_register_monitoring_messages(conmon_client* client, ushort channelType, ushort direction, int enable)
    {
        SimConMonClient c = ConMon(client);
        uint result = Connected(c);
        if (result != 0) return result;
        string key = channelType + "/" + direction;
        if (enable != 0) c.MonitoringRegistrations.Add(key); else c.MonitoringRegistrations.Remove(key);
        return 0;
    }

    /// <summary>
    /// A message goes to a named device that is on the network (monitoring messages may name
    /// none); the device takes it, keeping a control message's body, and sends no answer here.
    /// Bodies over the limit are refused.
    /// </summary>
    public static uint conmon_client_send_message(conmon_client* client, ushort channelType, sbyte* deviceName, conmon_vendor_id_t* vendorId, byte* body, ushort size)
    {
        SimConMonClient c = ConMon(client);
        uint result = Connected(c);
        if (result != 0) return result;
        if (size > (channelType == 0 ? c.ControlMaxBodySize : c.MonitoringMaxBodySize)) return 31;
        string name = deviceName == null ? string.Empty : new string(deviceName);
        if (channelType == 0 && DanteNetwork.Find(name) == null) return 11;
        if (channelType == 0)
        {
            SimControlMessage taken = new SimControlMessage { VendorId = new byte[8], Body = new byte[size] };
            if (vendorId != null) for (int i = 0; i < 8; i++) taken.VendorId[i] = ((byte*)vendorId)[i];
            for (int i = 0; i < size; i++) taken.Body[i] = body[i];
            SimDevice device = DanteNetwork.Find(name);
            lock (device.ControlMessages) device.ControlMessages.Add(taken);
        }
        c.SentMessages++;
        return 0;
    }
}

public abstract unsafe partial class DanteApiNative
{
    /// <summary>With no manager connected, a config request cannot be made.</summary>
    public static uint cmm_client_set_active_interfaces(cmm_client* client, sbyte** names, ushort count)
    {
        return Cmm(client).State == 2 ? 0u : 40u;
    }

    public static uint cmm_client_has_pending_config_change(cmm_client* client) { return 0; }
}
