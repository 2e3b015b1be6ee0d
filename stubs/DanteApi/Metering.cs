// Stand-in for the native ConMon metering channel: a Dante device on the simulated network sends
// metering messages (the peak levels of its channels) to the ConMon clients that subscribed to
// its metering channel and registered for incoming metering messages; and the
// conmon_metering_message_* functions that read such a body.
// Body: version (1 byte), reserved (1), tx channel count (2), rx channel count (2), then one peak
// byte per tx channel and one per rx channel. A peak byte is the level in dB below full scale;
// CONMON_METERING_PEAK_CLIP marks a channel that clipped.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DanteApi;

/// <summary>Hands a received monitoring message (channel type, direction, head, body) to the client's owner.</summary>
public unsafe delegate void conmon_client_monitoring_message_callback(ushort channelType, ushort channelDirection, conmon_message_head* head, conmon_message_body_t* body);

public abstract unsafe partial class DanteApiNative
{
    public const byte CONMON_METERING_PEAK_CLIP = 0xFF;

    public static void conmon_client_set_monitoring_message_callback(conmon_client* client, conmon_client_monitoring_message_callback callback)
    {
        SimMetering.SetCallback(ConMon(client), callback);
    }

    public static byte conmon_metering_message_version(conmon_message_body_t* body) { return ((byte*)body)[0]; }
    public static ushort conmon_metering_message_get_num_txchannels(conmon_message_body_t* body) { return *(ushort*)((byte*)body + 2); }
    public static ushort conmon_metering_message_get_num_rxchannels(conmon_message_body_t* body) { return *(ushort*)((byte*)body + 4); }

    public static byte conmon_metering_message_get_peak_txchannel(conmon_message_body_t* body, ushort index)
    {
        return ((byte*)body)[6 + index];
    }

    public static byte conmon_metering_message_get_peak_rxchannel(conmon_message_body_t* body, ushort index)
    {
        return ((byte*)body)[6 + conmon_metering_message_get_num_txchannels(body) + index];
    }
}

namespace DanteApi
{
    public static unsafe class SimMetering
    {
        const ushort MeteringChannel = 1, Rx = 1;
        static readonly Dictionary<SimConMonClient, conmon_client_monitoring_message_callback> s_clients =
            new Dictionary<SimConMonClient, conmon_client_monitoring_message_callback>();

        internal static void SetCallback(SimConMonClient client, conmon_client_monitoring_message_callback callback)
        {
            lock (s_clients) s_clients[client] = callback;
        }

        /// <summary>
        /// The device sends one metering message with these peak bytes. It is delivered on each
        /// receiving client's runtime; returns how many clients it went to.
        /// </summary>
        public static int Send(SimDevice device, byte[] txPeaks, byte[] rxPeaks)
        {
            byte[] body = new byte[6 + txPeaks.Length + rxPeaks.Length];
            body[0] = 1;
            BitConverter.GetBytes((ushort)txPeaks.Length).CopyTo(body, 2);
            BitConverter.GetBytes((ushort)rxPeaks.Length).CopyTo(body, 4);
            txPeaks.CopyTo(body, 6);
            rxPeaks.CopyTo(body, 6 + txPeaks.Length);

            byte[] head = new byte[20];
            Marshal.Copy(new IntPtr(DanteApiNative.CONMON_VENDOR_ID_AUDINATE), head, 0, 8);
            Array.Copy(device.DeviceId, 0, head, 8, 8);
            BitConverter.GetBytes((ushort)body.Length).CopyTo(head, 18);

            int sent = 0;
            foreach (KeyValuePair<SimConMonClient, conmon_client_monitoring_message_callback> entry in Receivers(device.Name))
            {
                conmon_client_monitoring_message_callback callback = entry.Value;
                entry.Key.Runtime.Post(() => Deliver(callback, head, body));
                sent++;
            }
            return sent;
        }

        static List<KeyValuePair<SimConMonClient, conmon_client_monitoring_message_callback>> Receivers(string deviceName)
        {
            var receivers = new List<KeyValuePair<SimConMonClient, conmon_client_monitoring_message_callback>>();
            lock (s_clients)
            {
                foreach (var entry in s_clients)
                {
                    SimConMonClient c = entry.Key;
                    // A deleted client's handle is gone.
                    if (Handles.Get<SimConMonClient>(c.Handle) != c || c.State != 2) continue;
                    if (!c.MonitoringRegistrations.Contains(MeteringChannel + "/" + Rx)) continue;
                    if (Array.Exists(c.Subscriptions, s => s != null && s.ChannelType == MeteringChannel && s.DeviceName == deviceName))
                        receivers.Add(entry);
                }
            }
            return receivers;
        }

        static void Deliver(conmon_client_monitoring_message_callback callback, byte[] head, byte[] body)
        {
            fixed (byte* h = head)
            fixed (byte* b = body)
            {
                callback(MeteringChannel, Rx, (conmon_message_head*)h, (conmon_message_body_t*)b);
            }
        }
    }
}
