// Stand-in for the native Dante routing API (dr_devices, dr_device, dr_txchannel): opening a
// device by name finds it on DanteNetwork; a device that is not there yet stays resolving and
// becomes active when it appears. Changes reach the facade through the runtime.
using System;
using System.Collections.Generic;
using DanteApi;

namespace DanteApi
{
    public unsafe class SimDevices
    {
        public SimRuntime Runtime;
        public uint ComponentId;
        public uint RequestLimit = 32;
        public readonly List<SimRoutingDevice> Open = new List<SimRoutingDevice>();
    }

    public unsafe class SimRoutingDevice
    {
        public SimDevices Devices;
        public string Name;
        public SimDevice Device;
        public int State;                  // DeviceState values: 2 resolving, 3 resolved, 5 active
        public readonly bool[] Stale = new bool[6];
        public readonly List<IntPtr> ActiveRequests = new List<IntPtr>();
        public dr_device_changed_fn Changed;
        public Action<object, db_node_change_t> Listener;
        public readonly NativeCache Cache = new NativeCache();
        public dr_device* Handle;
        public readonly Dictionary<int, IntPtr> TxHandles = new Dictionary<int, IntPtr>();
        public readonly Dictionary<int, IntPtr> RxHandles = new Dictionary<int, IntPtr>();

        public void Notify(uint flags)
        {
            Devices.Runtime.Post(() =>
            {
                dr_device_changed_fn changed = Changed;
                if (changed != null) changed(Handle, flags);
            });
        }

        public void OnNetwork(object node, db_node_change_t change)
        {
            SimDevice device = node as SimDevice;
            if (device == null || device.Name != Name) return;
            if (change == db_node_change_t.db_node_change_invalidated)
            {
                Device = null;
                State = 2;
                Notify(0x80);
            }
            else
            {
                bool appeared = Device == null;
                Device = device;
                if (appeared) State = 3;
                // A device that appears is resolved and reports its state and properties; it becomes
                // active, with its channels and labels, once its capabilities are queried.
                Notify(appeared ? 0x80u | 0x20u : 0x20u);
            }
        }
    }

    public unsafe class SimTxChannel
    {
        public dr_device* Device;
        public ushort Id;
        public SimChannel State;
        public bool Stale;
        public bool Muted { get { return State.Muted; } }
        public bool Enabled { get { return State.Enabled; } }
        public readonly NativeCache Cache = new NativeCache();
    }
}

public abstract unsafe partial class DanteApiNative
{
    static SimDevices DevicesOf(dr_devices* devices) { return Handles.Get<SimDevices>(devices); }
    internal static SimRoutingDevice RoutingDevice(void* device) { return Handles.Get<SimRoutingDevice>(device); }

    public static dr_devices* dr_devices_new(NativeDapi* dapi, uint componentId)
    {
        SimRuntime runtime = RuntimeOf(dapi);
        if (runtime == null) return null;
        return (dr_devices*)Handles.New(new SimDevices { Runtime = runtime, ComponentId = componentId });
    }

    public static uint dr_devices_delete(dr_devices* devices)
    {
        SimDevices d = DevicesOf(devices);
        if (d == null) return 256;
        foreach (SimRoutingDevice device in d.Open.ToArray()) dr_device_close_native(device.Handle);
        Handles.Free(devices);
        return 0;
    }

    /// <summary>Limits from 1 to 256 are accepted; anything else leaves the limit unchanged.</summary>
    public static uint dr_devices_set_request_limit(dr_devices* devices, uint limit)
    {
        if (limit == 0 || limit > 256) return 13;
        DevicesOf(devices).RequestLimit = limit;
        return 0;
    }

    public static uint dr_devices_get_request_limit(dr_devices* devices) { return DevicesOf(devices).RequestLimit; }

    public static uint dr_devices_num_requests_pending(dr_devices* devices)
    {
        uint count = 0;
        foreach (SimRoutingDevice device in DevicesOf(devices).Open) count += (uint)device.ActiveRequests.Count;
        return count;
    }

    public static uint dr_device_open_remote(dr_devices* devices, sbyte* name, dr_device** device)
    {
        SimDevices d = DevicesOf(devices);
        if (d == null) return 256;
        if (name == null || *name == 0) return 3;
        SimRoutingDevice r = new SimRoutingDevice { Devices = d, Name = new string(name) };
        r.Device = DanteNetwork.Find(r.Name);
        r.State = r.Device != null ? 3 : 2;
        r.Handle = (dr_device*)Handles.New(r);
        r.Listener = r.OnNetwork;
        DanteNetwork.NodeChanged += r.Listener;
        d.Open.Add(r);
        *device = r.Handle;
        // An open device that is there already is resolved; it reports its channels once its
        // capabilities are queried.
        return 0;
    }

    internal static void dr_device_close_native(void* device)
    {
        SimRoutingDevice r = RoutingDevice(device);
        if (r == null) return;
        DanteNetwork.NodeChanged -= r.Listener;
        r.Devices.Open.Remove(r);
        foreach (IntPtr channel in r.TxHandles.Values) Handles.Free(channel.ToPointer());
        foreach (IntPtr channel in r.RxHandles.Values) Handles.Free(channel.ToPointer());
        Handles.Free(device);
    }

    public static void dr_device_set_changed_callback(dr_device* device, dr_device_changed_fn callback)
    {
        RoutingDevice(device).Changed = callback;
    }

    /// <summary>The routing protocol (ARCP) major version of the device; zero while it is not resolved.</summary>
    public static ushort dr_device_get_protocol_version(dr_device* device)
    {
        SimRoutingDevice r = RoutingDevice(device);
        return r.Device == null ? (ushort)0 : r.Device.ArcpVersion.major;
    }

    public static sbyte* dr_device_get_name(dr_device* device)
    {
        SimRoutingDevice r = RoutingDevice(device);
        return r.Cache.String("name", r.Device != null ? r.Device.Name : r.Name);
    }

    /// <summary>Bit 0: unlicensed; bit 1: lockdown.</summary>
    public static uint dr_device_get_status_flags(dr_device* device)
    {
        SimDevice d = RoutingDevice(device).Device;
        return d == null ? 0 : (d.Unlicensed ? 1u : 0u) | (d.Lockdown ? 2u : 0u);
    }


    /// <summary>What an unresolved device reports: nothing.</summary>
    internal static readonly SimDevice Unresolved = new SimDevice
    {
        TxLatencyUs = 0, TxLatencyMinUs = 0, RxLatencyUs = 0, RxLatencyMinUs = 0, RxLatencyMaxUs = 0,
        RxLatencyNetworkUs = 0, TxFpp = 0, RxFpp = 0, RxFppMin = 0, Interfaces = 0,
    };

    static SimDevice Sim(dr_device* device)
    {
        SimRoutingDevice r = RoutingDevice(device);
        return r == null || r.Device == null ? Unresolved : r.Device;
    }

    public static uint dr_device_get_tx_latency_us(dr_device* device) { return Sim(device).TxLatencyUs; }
    public static uint dr_device_get_tx_latency_min_us(dr_device* device) { return Sim(device).TxLatencyMinUs; }
    public static ushort dr_device_get_tx_fpp(dr_device* device) { return Sim(device).TxFpp; }
    public static uint dr_device_get_rx_latency_us(dr_device* device) { return Sim(device).RxLatencyUs; }
    public static uint dr_device_get_rx_latency_min_us(dr_device* device) { return Sim(device).RxLatencyMinUs; }
    public static uint dr_device_get_rx_latency_max_us(dr_device* device) { return Sim(device).RxLatencyMaxUs; }
    public static uint dr_device_get_rx_latency_network_us(dr_device* device) { return Sim(device).RxLatencyNetworkUs; }
    public static ushort dr_device_get_rx_fpp(dr_device* device) { return Sim(device).RxFpp; }
    public static ushort dr_device_get_rx_fpp_min(dr_device* device) { return Sim(device).RxFppMin; }

    // -------- tx channels

    static SimTxChannel Tx(dr_txchannel* channel) { return Handles.Get<SimTxChannel>(channel); }

    public static uint dr_txchannel_is_muted(dr_txchannel* channel) { return Tx(channel).Muted ? 1u : 0u; }
    public static uint dr_txchannel_is_enabled(dr_txchannel* channel) { return Tx(channel).Enabled ? 1u : 0u; }
    public static dr_device* dr_txchannel_get_device(dr_txchannel* channel) { return Tx(channel).Device; }
    public static ushort dr_txchannel_get_id(dr_txchannel* channel) { return Tx(channel).Id; }
    public static uint dr_txchannel_is_stale(dr_txchannel* channel) { return Tx(channel).Stale ? 1u : 0u; }
    public static void dr_txchannel_mark_stale(dr_txchannel* channel) { Tx(channel).Stale = true; }
}

namespace CInterop.dr_dapi
{
    /// <summary>
    /// Stand-in for the routing API as the facade's device class reaches it: the same device
    /// handles as dr_device, under this class's own names.
    /// </summary>
    public abstract unsafe class dr_dapi
    {
        public struct dr_device { }

        public enum dr_device_component_t : int
        {
            DR_DEVICE_COMPONENT_TXCHANNELS = 0,
            DR_DEVICE_COMPONENT_RXCHANNELS = 1,
            DR_DEVICE_COMPONENT_TXLABELS = 2,
            DR_DEVICE_COMPONENT_TXFLOWS = 3,
            DR_DEVICE_COMPONENT_RXFLOWS = 4,
            DR_DEVICE_COMPONENT_PROPERTIES = 5,
        }

        static SimRoutingDevice R(dr_device* device) { return DanteApiNative.RoutingDeviceOf(device); }
        static SimDevice D(dr_device* device) { SimRoutingDevice r = R(device); return r == null || r.Device == null ? DanteApiNative.Unresolved : r.Device; }

        public static ushort dr_device_num_rxchannels(dr_device* device) { return D(device).RxChannels; }
        public static ushort dr_device_num_txchannels(dr_device* device) { return D(device).TxChannels; }
        public static ushort dr_device_num_interfaces(dr_device* device) { return D(device).Interfaces; }
        public static int dr_device_has_network_loopback(dr_device* device) { return D(device).Loopback ? 1 : 0; }
        public static int dr_device_get_network_loopback(dr_device* device) { return D(device).LoopbackEnabled ? 1 : 0; }
        public static int dr_device_is_rtp_supported(dr_device* device) { return D(device).RtpSupported ? 1 : 0; }
        public static int dr_device_is_rtp_enabled(dr_device* device) { return D(device).RtpEnabled ? 1 : 0; }

        public static sbyte* dr_device_get_clock_subdomain_name(dr_device* device)
        {
            SimRoutingDevice r = R(device);
            return r.Cache.String("subdomain", D(device).ClockSubdomainName);
        }

        public static int dr_device_get_state(dr_device* device) { return R(device).State; }

        /// <summary>A device is in the error state only when the routing API is; here it never is.</summary>
        public static uint dr_device_get_error_state_error(dr_device* device) { return 0; }
        public static sbyte* dr_device_get_error_state_action(dr_device* device) { return null; }

        public static int dr_device_is_component_stale(dr_device* device, dr_device_component_t component)
        {
            return R(device).Stale[(int)component] ? 1 : 0;
        }

        public static void dr_device_mark_component_stale(dr_device* device, dr_device_component_t component)
        {
            R(device).Stale[(int)component] = true;
        }

        public static int dr_device_is_request_active(dr_device* device, void* requestId)
        {
            return R(device).ActiveRequests.Contains(new IntPtr(requestId)) ? 1 : 0;
        }

        public static uint dr_device_cancel_request(dr_device* device, void* requestId)
        {
            return R(device).ActiveRequests.Remove(new IntPtr(requestId)) ? 0u : 11u;
        }

        public static void dr_device_close(dr_device* device) { DanteApiNative.dr_device_close_native(device); }
    }
}

public abstract unsafe partial class DanteApiNative
{
    internal static SimRoutingDevice RoutingDeviceOf(void* device) { return RoutingDevice(device); }
}
