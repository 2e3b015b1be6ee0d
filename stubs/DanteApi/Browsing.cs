// Stand-in for the native Dante browsing API (db_browse, db_browse_device) and SDP descriptors:
// a browse reports the devices and SDP sessions of DanteNetwork as node changes, delivered
// through the runtime of the environment it was made in.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DanteApi;

namespace DanteApi
{
    /// <summary>One browsed node: its native node struct and the resource handle inside it.</summary>
    public unsafe class BrowseResource
    {
        public object Node;
        public readonly NativeCache Cache = new NativeCache();
        public db_node_t* NodeStruct;
    }

    public unsafe class SimBrowse
    {
        public SimRuntime Runtime;
        public uint Types;
        public bool Running;
        public db_node_changed_fn Callback;
        public db_browse* Handle;
        public db_browse_network* Network;
        public readonly Dictionary<object, BrowseResource> Nodes = new Dictionary<object, BrowseResource>();
        public Action<object, db_node_change_t> Listener;

        bool Wanted(object node)
        {
            if (node is SimDevice) return (Types & (1 | 4 | 8)) != 0;
            return node is SimSdp && (Types & 128) != 0;
        }

        public void Report(object node, db_node_change_t change)
        {
            if (!Wanted(node)) return;
            Runtime.Post(() => Deliver(node, change));
        }

        void Deliver(object node, db_node_change_t change)
        {
            if (!Running) return;
            BrowseResource resource;
            lock (Nodes)
            {
                if (!Nodes.TryGetValue(node, out resource))
                {
                    if (change == db_node_change_t.db_node_change_invalidated) return;
                    resource = new BrowseResource { Node = node };
                    resource.NodeStruct = (db_node_t*)Marshal.AllocHGlobal(sizeof(db_node_t));
                    resource.NodeStruct->type = node is SimDevice ? db_node_type_t.db_node_type_device : db_node_type_t.db_node_type_sdp;
                    resource.NodeStruct->resource = Handles.New(resource);
                    Nodes.Add(node, resource);
                }
            }
            if (Callback != null) Callback(Handle, resource.NodeStruct, change);
            if (change == db_node_change_t.db_node_change_invalidated) Forget(node);
        }

        public void Forget(object node)
        {
            BrowseResource resource;
            lock (Nodes)
            {
                if (!Nodes.TryGetValue(node, out resource)) return;
                Nodes.Remove(node);
            }
            Handles.Free(resource.NodeStruct->resource);
            Marshal.FreeHGlobal(new IntPtr(resource.NodeStruct));
        }
    }
}

public abstract unsafe partial class DanteApiNative
{
    static SimBrowse Browse(db_browse* browse) { return Handles.Get<SimBrowse>(browse); }

    static T Node<T>(void* resource) where T : class
    {
        BrowseResource r = Handles.Get<BrowseResource>(resource);
        return r == null ? null : r.Node as T;
    }

    static NativeCache CacheOf(void* resource) { return Handles.Get<BrowseResource>(resource).Cache; }

    public static db_browse* db_browse_new(NativeDapi* dapi, uint types)
    {
        SimRuntime runtime = RuntimeOf(dapi);
        if (runtime == null) return null;
        SimBrowse b = new SimBrowse { Runtime = runtime, Types = types };
        b.Handle = (db_browse*)Handles.New(b);
        b.Network = (db_browse_network*)Handles.New(b);
        b.Listener = b.Report;
        return b.Handle;
    }

    public static void db_browse_set_node_changed_callback(db_browse* browse, db_node_changed_fn callback)
    {
        Browse(browse).Callback = callback;
    }

    public static uint db_browse_start(db_browse* browse)
    {
        SimBrowse b = Browse(browse);
        if (b == null) return 3;
        if (b.Running) return 20;
        b.Running = true;
        DanteNetwork.NodeChanged += b.Listener;
        foreach (object node in DanteNetwork.All) b.Report(node, db_node_change_t.db_node_change_device_info);
        return 0;
    }

    public static uint db_browse_stop(db_browse* browse)
    {
        SimBrowse b = Browse(browse);
        if (b == null) return 3;
        b.Running = false;
        DanteNetwork.NodeChanged -= b.Listener;
        return 0;
    }

    public static uint db_browse_restart(db_browse* browse)
    {
        SimBrowse b = Browse(browse);
        if (b == null) return 3;
        db_browse_stop(browse);
        return db_browse_start(browse);
    }

    public static uint db_browse_rediscover(db_browse* browse, uint types)
    {
        SimBrowse b = Browse(browse);
        if (b == null) return 3;
        if (!b.Running) return 5;
        b.Types = types;
        foreach (object node in DanteNetwork.All) b.Report(node, db_node_change_t.db_node_change_device_info);
        return 0;
    }

    public static int db_browse_using_localhost(db_browse* browse) { return 0; }

    public static db_browse_network* db_browse_get_network(db_browse* browse)
    {
        SimBrowse b = Browse(browse);
        return b == null ? null : b.Network;
    }

    public static uint db_browse_network_get_num_devices(db_browse_network* network)
    {
        SimBrowse b = Handles.Get<SimBrowse>(network);
        uint count = 0;
        lock (b.Nodes) foreach (object node in b.Nodes.Keys) if (node is SimDevice) count++;
        return count;
    }

    public static void db_browse_delete(db_browse* browse)
    {
        SimBrowse b = Browse(browse);
        if (b == null) return;
        db_browse_stop(browse);
        object[] nodes;
        lock (b.Nodes) { nodes = new object[b.Nodes.Count]; b.Nodes.Keys.CopyTo(nodes, 0); }
        foreach (object node in nodes) b.Forget(node);
        Handles.Free(b.Network);
        Handles.Free(browse);
    }

    // -------- db_browse_device

    public static sbyte* db_browse_device_get_name(db_browse_device* device)
    {
        SimDevice d = Node<SimDevice>(device);
        return d == null ? null : CacheOf(device).String("name", d.Name);
    }

    public static sbyte* db_browse_device_get_default_name(db_browse_device* device)
    {
        SimDevice d = Node<SimDevice>(device);
        return d == null ? null : CacheOf(device).String("default", d.DefaultName);
    }

    public static sbyte* db_browse_device_get_router_info(db_browse_device* device)
    {
        SimDevice d = Node<SimDevice>(device);
        return d == null ? null : CacheOf(device).String("router", d.RouterInfo);
    }

    public static dante_instance_id* db_browse_device_get_instance_id(db_browse_device* device)
    {
        SimDevice d = Node<SimDevice>(device);
        if (d == null || d.DeviceId == null) return null;
        byte[] bytes = new byte[sizeof(dante_instance_id)];
        Array.Copy(d.DeviceId, bytes, 8);
        bytes[8] = (byte)d.ProcessId;
        bytes[9] = (byte)(d.ProcessId >> 8);
        return (dante_instance_id*)CacheOf(device).Bytes("instance", bytes, bytes.Length);
    }

    public static dante_id64* db_browse_device_get_manufacturer_id(db_browse_device* device)
    {
        SimDevice d = Node<SimDevice>(device);
        return d == null ? null : (dante_id64*)CacheOf(device).Bytes("manufacturer", d.ManufacturerId, 8);
    }

    public static dante_id64* db_browse_device_get_model_id(db_browse_device* device)
    {
        SimDevice d = Node<SimDevice>(device);
        return d == null ? null : (dante_id64*)CacheOf(device).Bytes("model", d.ModelId, 8);
    }

    public static dante_id64* db_browse_device_get_vendor_id(db_browse_device* device)
    {
        SimDevice d = Node<SimDevice>(device);
        return d == null ? null : (dante_id64*)CacheOf(device).Bytes("vendor", d.VendorId, 8);
    }

    public static uint db_browse_device_get_browse_types(db_browse_device* device)
    {
        SimDevice d = Node<SimDevice>(device);
        return d == null ? 0 : d.BrowseTypes;
    }

    static dante_version* VersionOf(db_browse_device* device, string key, dante_version version)
    {
        byte[] bytes = { version.major, version.minor, (byte)version.bugfix, (byte)(version.bugfix >> 8) };
        return (dante_version*)CacheOf(device).Bytes(key, bytes, 4);
    }

    public static dante_version* db_browse_device_get_arcp_version(db_browse_device* device)
    {
        SimDevice d = Node<SimDevice>(device);
        return d == null ? null : VersionOf(device, "arcp", d.ArcpVersion);
    }

    public static dante_version* db_browse_device_get_arcp_min_version(db_browse_device* device)
    {
        SimDevice d = Node<SimDevice>(device);
        return d == null ? null : VersionOf(device, "arcpmin", d.ArcpMinVersion);
    }

    public static dante_version* db_browse_device_get_router_version(db_browse_device* device)
    {
        SimDevice d = Node<SimDevice>(device);
        return d == null ? null : VersionOf(device, "routerversion", d.RouterVersion);
    }

    public static ushort db_browse_device_get_safe_mode_version(db_browse_device* device)
    {
        SimDevice d = Node<SimDevice>(device);
        return d == null ? (ushort)0 : d.SafeModeVersion;
    }

    public static ushort db_browse_device_get_upgrade_mode_version(db_browse_device* device)
    {
        SimDevice d = Node<SimDevice>(device);
        return d == null ? (ushort)0 : d.UpgradeModeVersion;
    }

    /// <summary>Asks the network again about the device; the answer comes as a node change.</summary>
    public static uint db_browse_device_reconfirm(db_browse_device* device, uint flags, uint includeChildren)
    {
        SimDevice d = Node<SimDevice>(device);
        if (d == null) return 11;
        DanteNetwork.Update(d);
        return 0;
    }

    // -------- SDP descriptors

    static SimSdp Sdp(dante_sdp_descriptor* sdp) { return Node<SimSdp>(sdp); }

    public static sbyte* dante_sdp_get_origin_username(dante_sdp_descriptor* sdp) { return CacheOf(sdp).String("user", Sdp(sdp).OriginUsername); }
    public static ulong dante_sdp_get_session_id(dante_sdp_descriptor* sdp) { return Sdp(sdp).SessionId; }
    public static uint dante_sdp_get_origin_addr(dante_sdp_descriptor* sdp) { return Sdp(sdp).OriginAddress; }
    public static sbyte* dante_sdp_get_session_name(dante_sdp_descriptor* sdp) { return CacheOf(sdp).String("name", Sdp(sdp).SessionName); }
    public static sbyte* dante_sdp_get_session_information(dante_sdp_descriptor* sdp) { return CacheOf(sdp).String("info", Sdp(sdp).SessionInformation); }
    public static uint dante_sdp_get_session_conn_addr(dante_sdp_descriptor* sdp) { return Sdp(sdp).ConnectionAddress; }
    public static dante_clock_grandmaster_uuid_t* dante_sdp_get_network_clock_ref(dante_sdp_descriptor* sdp) { return null; }
    public static dante_clock_subdomain_name_t* dante_sdp_get_network_clock_ref_domain(dante_sdp_descriptor* sdp) { return null; }
    public static ushort dante_sdp_get_stream_num_chans(dante_sdp_descriptor* sdp) { return Sdp(sdp).NumChannels; }
    public static ushort dante_sdp_get_stream_encoding(dante_sdp_descriptor* sdp) { return Sdp(sdp).Encoding; }
    public static uint dante_sdp_get_stream_sample_rate(dante_sdp_descriptor* sdp) { return Sdp(sdp).SampleRate; }
    public static ushort dante_sdp_stream_get_port(dante_sdp_descriptor* sdp) { return Sdp(sdp).Port; }
    public static byte dante_sdp_get_stream_payload_type(dante_sdp_descriptor* sdp) { return Sdp(sdp).PayloadType; }
    public static byte dante_sdp_get_group_mdesc_count(dante_sdp_descriptor* sdp) { return (byte)Sdp(sdp).MediaIds.Count; }
    public static sbyte* dante_sdp_get_mdesc_id(dante_sdp_descriptor* sdp, byte index) { return CacheOf(sdp).String("mid" + index, Sdp(sdp).MediaIds[index]); }
    public static uint dante_sdp_get_mdesc_clock_offset(dante_sdp_descriptor* sdp, byte index) { return 0; }
    public static sbyte* dante_sdp_get_mdesc_title(dante_sdp_descriptor* sdp, byte index) { return CacheOf(sdp).String("title" + index, Sdp(sdp).SessionName); }
    public static uint dante_sdp_get_mdesc_conn_addr(dante_sdp_descriptor* sdp, byte index) { return Sdp(sdp).ConnectionAddress; }
    public static ushort dante_sdp_get_mdesc_stream_port(dante_sdp_descriptor* sdp, byte index) { return Sdp(sdp).Port; }
}
