// Stand-in for the native Dante routing API's channels (dr_txchannel, dr_rxchannel): the channels
// of a device on DanteNetwork, their names and labels, and receive subscriptions. A change is
// reported to the device's routing handle as the native API does, through the runtime.
using System;
using System.Collections.Generic;
using DanteApi;

namespace DanteApi
{
    public unsafe class SimRxChannel
    {
        public dr_device* Device;
        public ushort Id;
        public SimChannel State;
        public bool Stale;
        public readonly NativeCache Cache = new NativeCache();
    }
}

public abstract unsafe partial class DanteApiNative
{
    static SimRxChannel Rx(dr_rxchannel* channel) { return Handles.Get<SimRxChannel>(channel); }

    static SimChannel TxState(dr_txchannel* channel) { return Handles.Get<SimTxChannel>(channel).State; }

    /// <summary>The channel at the index, or null when the device has no such channel.</summary>
    public static dr_txchannel* dr_device_txchannel_at_index(dr_device* device, ushort index)
    {
        SimRoutingDevice r = RoutingDevice(device);
        if (r == null || r.Device == null || index >= r.Device.Tx.Count) return null;
        IntPtr handle;
        if (!r.TxHandles.TryGetValue(index, out handle))
        {
            SimChannel state = r.Device.Tx[index];
            handle = new IntPtr(Handles.New(new SimTxChannel { Device = device, Id = state.Id, State = state }));
            r.TxHandles.Add(index, handle);
        }
        return (dr_txchannel*)handle.ToPointer();
    }

    public static dr_rxchannel* dr_device_rxchannel_at_index(dr_device* device, ushort index)
    {
        SimRoutingDevice r = RoutingDevice(device);
        if (r == null || r.Device == null || index >= r.Device.Rx.Count) return null;
        IntPtr handle;
        if (!r.RxHandles.TryGetValue(index, out handle))
        {
            SimChannel state = r.Device.Rx[index];
            handle = new IntPtr(Handles.New(new SimRxChannel { Device = device, Id = state.Id, State = state }));
            r.RxHandles.Add(index, handle);
        }
        return (dr_rxchannel*)handle.ToPointer();
    }

    public static sbyte* dr_txchannel_get_name(dr_txchannel* channel)
    {
        return Handles.Get<SimTxChannel>(channel).Cache.String("name", TxState(channel).Name);
    }

    public static ushort dr_txchannel_num_labels(dr_txchannel* channel) { return (ushort)TxState(channel).Labels.Count; }

    public static sbyte* dr_txchannel_label_at_index(dr_txchannel* channel, ushort index)
    {
        return Handles.Get<SimTxChannel>(channel).Cache.String("label" + index, TxState(channel).Labels[index]);
    }

    /// <summary>A label the channel already has is refused, as is one that is its name.</summary>
    public static uint dr_txchannel_add_label(dr_txchannel* channel, sbyte* label)
    {
        SimChannel state = TxState(channel);
        string text = new string(label);
        if (string.IsNullOrEmpty(text)) return 3;
        if (state.Labels.Contains(text) || state.Name == text) return 338;
        state.Labels.Add(text);
        Changed(Handles.Get<SimTxChannel>(channel).Device, 0x04);
        return 0;
    }

    public static uint dr_txchannel_remove_labels(dr_txchannel* channel)
    {
        SimChannel state = TxState(channel);
        if (state.Labels.Count == 0) return 339;
        state.Labels.Clear();
        Changed(Handles.Get<SimTxChannel>(channel).Device, 0x04);
        return 0;
    }

    static void Changed(dr_device* device, uint flags)
    {
        SimRoutingDevice r = RoutingDevice(device);
        if (r != null) r.Notify(flags);
    }

    // -------- rx channels

    public static sbyte* dr_rxchannel_get_name(dr_rxchannel* channel) { return Rx(channel).Cache.String("name", Rx(channel).State.Name); }
    public static ushort dr_rxchannel_get_id(dr_rxchannel* channel) { return Rx(channel).Id; }
    public static dr_device* dr_rxchannel_get_device(dr_rxchannel* channel) { return Rx(channel).Device; }
    public static uint dr_rxchannel_is_muted(dr_rxchannel* channel) { return Rx(channel).State.Muted ? 1u : 0u; }
    public static uint dr_rxchannel_is_stale(dr_rxchannel* channel) { return Rx(channel).Stale ? 1u : 0u; }
    public static void dr_rxchannel_mark_stale(dr_rxchannel* channel) { Rx(channel).Stale = true; }
    public static uint dr_rxchannel_get_subscription_latency_us(dr_rxchannel* channel) { return Rx(channel).State.LatencyUs; }

    public static sbyte* dr_rxchannel_get_subscription_device(dr_rxchannel* channel)
    {
        return Rx(channel).Cache.String("subdevice", Rx(channel).State.SubscribedDevice);
    }

    public static sbyte* dr_rxchannel_get_subscription_channel(dr_rxchannel* channel)
    {
        return Rx(channel).Cache.String("subchannel", Rx(channel).State.SubscribedChannel);
    }

    /// <summary>
    /// Resolved when the subscribed device is on the network with a channel of that name or
    /// label, or when the channel subscribes to its own device ("."); unresolved otherwise.
    /// </summary>
    public static int dr_rxchannel_get_status(dr_rxchannel* channel)
    {
        SimChannel state = Rx(channel).State;
        if (string.IsNullOrEmpty(state.SubscribedChannel)) return state.Aes67SessionId != 0 ? 9 : 0;
        SimRoutingDevice r = RoutingDevice(Rx(channel).Device);
        SimDevice tx = state.SubscribedDevice == "." && r != null ? r.Device : DanteNetwork.Find(state.SubscribedDevice);
        if (tx == null) return 1;
        foreach (SimChannel c in tx.Tx) if (c.Name == state.SubscribedChannel || c.Labels.Contains(state.SubscribedChannel)) return 9;
        return 1;
    }

    /// <summary>An empty or null channel name removes the subscription.</summary>
    public static uint dr_rxchannel_subscribe(dr_rxchannel* channel, sbyte* txDevice, sbyte* txChannel)
    {
        SimChannel state = Rx(channel).State;
        string channelName = txChannel == null ? null : new string(txChannel);
        bool remove = string.IsNullOrEmpty(channelName);
        string deviceName = remove || txDevice == null ? null : new string(txDevice);
        if (!remove && string.IsNullOrEmpty(deviceName)) return 3;
        state.SubscribedDevice = remove ? null : deviceName;
        state.SubscribedChannel = remove ? null : channelName;
        state.Aes67SessionId = 0;
        state.Aes67Slot = 0;
        Changed(Rx(channel).Device, 0x02);
        return 0;
    }

    public static uint dr_rxchannel_subscribe_aes67(dr_rxchannel* channel, ulong sessionId, ushort slot)
    {
        SimChannel state = Rx(channel).State;
        state.SubscribedDevice = state.SubscribedChannel = null;
        state.Aes67SessionId = sessionId;
        state.Aes67Slot = slot;
        Changed(Rx(channel).Device, 0x02);
        return 0;
    }

    public static int dr_rxchannel_get_aes67_subscription(dr_rxchannel* channel, ulong* sessionId, ushort* slot)
    {
        SimChannel state = Rx(channel).State;
        if (state.Aes67SessionId == 0) return 0;
        *sessionId = state.Aes67SessionId;
        *slot = state.Aes67Slot;
        return 1;
    }

    /// <summary>A null name gives the channel back its default name.</summary>
    public static uint dr_rxchannel_set_name(dr_rxchannel* channel, sbyte* name)
    {
        SimChannel state = Rx(channel).State;
        string text = name == null ? state.DefaultName : new string(name);
        if (string.IsNullOrEmpty(text)) return 3;
        state.Name = text;
        Changed(Rx(channel).Device, 0x02);
        return 0;
    }
}

public abstract unsafe partial class DanteApiNative
{
    static uint Resolved(dr_device* device)
    {
        SimRoutingDevice r = RoutingDevice(device);
        return r == null ? 256u : r.Device == null ? 5u /* invalid state: not resolved */ : 0u;
    }

    /// <summary>
    /// A resolved device answers and becomes active: its state is reported, then its channels and
    /// properties as changed.
    /// </summary>
    public static uint dr_device_query_capabilities(dr_device* device)
    {
        uint result = Resolved(device);
        if (result == 0)
        {
            SimRoutingDevice r = RoutingDevice(device);
            r.State = 5;
            r.Notify(0x80);
            r.Notify(0x01 | 0x02 | 0x04 | 0x20);
        }
        return result;
    }

    public static uint dr_device_update_component(dr_device* device, int component)
    {
        uint result = Resolved(device);
        if (result != 0) return result;
        SimRoutingDevice r = RoutingDevice(device);
        if (component < 0 || component >= r.Stale.Length) return 3;
        r.Stale[component] = false;
        uint[] flags = { 0x01, 0x02, 0x04, 0x08, 0x10, 0x20 };
        r.Notify(flags[component]);
        return 0;
    }

    public static uint dr_device_ping(dr_device* device)
    {
        uint result = Resolved(device);
        return result == 5 ? 10u /* timed out */ : result;
    }

    /// <summary>The device takes the new name; a name another device has is refused.</summary>
    public static uint dr_device_rename(dr_device* device, sbyte* name)
    {
        uint result = Resolved(device);
        if (result != 0) return result;
        string text = new string(name);
        if (text.Length == 0) return 3;
        SimRoutingDevice r = RoutingDevice(device);
        SimDevice other = DanteNetwork.Find(text);
        if (other != null && other != r.Device) return 337;
        r.Device.Name = text;
        r.Name = text;
        DanteNetwork.Update(r.Device);
        r.Notify(0x40);
        return 0;
    }
}
