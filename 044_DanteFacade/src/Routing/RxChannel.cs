using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DanteFacade.Routing
{
    /// <summary>
    /// A receive channel of an open routing device, over its native channel handle. The name and
    /// subscription are read from the native channel by RefreshProperties.
    /// </summary>
    public unsafe abstract class RxChannel : Channel, IDisposable
    {
        IntPtr m_id;
        TraceSource m_traceSource;
        ValueType m_formats;
        string m_name;
        string m_subscriptionDeviceName;
        string m_subscriptionChannelName;
        object m_lock = new object();

        protected RxChannel(IntPtr id, TraceSource traceSource)
        {
            m_id = id;
            m_traceSource = traceSource;
        }

        dr_rxchannel* Handle
        {
            get { return (dr_rxchannel*)m_id.ToPointer(); }
        }

        public override string Name
        {
            get { using (new Lock(m_lock)) return m_name; }
        }

        public override ValueType Formats
        {
            get { using (new Lock(m_lock)) return m_formats; }
        }

        public override bool MuteStatus
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                using (new Lock(m_lock))
                {
                    return !Invalidated && Module1.dr_rxchannel_is_muted(Handle) == 1u;
                }
            }
        }

        /// <summary>
        /// "channel@device" of the Dante subscription, or null when the channel subscribes to
        /// no Dante channel.
        /// </summary>
        public string SubscriptionName
        {
            get
            {
                using (new Lock(m_lock))
                {
                    return string.IsNullOrEmpty(m_subscriptionChannelName) ? null : m_subscriptionChannelName + "@" + m_subscriptionDeviceName;
                }
            }
        }

        public string SubscriptionDeviceName
        {
            get { using (new Lock(m_lock)) return m_subscriptionDeviceName; }
        }

        public string SubscriptionChannelName
        {
            get { using (new Lock(m_lock)) return m_subscriptionChannelName; }
        }

        public RxStatus SubscriptionStatus
        {
            get
            {
                using (new Lock(m_lock))
                {
                    return Invalidated ? RxStatus.None : (RxStatus)Module1.dr_rxchannel_get_status(Handle);
                }
            }
        }

        /// <summary>Latency of the subscription in milliseconds.</summary>
        public uint SubscriptionLatency
        {
            get
            {
                using (new Lock(m_lock))
                {
                    return Invalidated ? 0 : Module1.dr_rxchannel_get_subscription_latency_us(Handle) / 1000;
                }
            }
        }

        /// <summary>The AES67 session and slot subscribed to; false when there is none.</summary>
        public bool GetAes67FlowSubscriptionData(ref ulong sessionId, ref ushort slot)
        {
            using (new Lock(m_lock))
            {
                if (Invalidated)
                {
                    return false;
                }
                ulong id;
                ushort flowSlot;
                if (Module1.dr_rxchannel_get_aes67_subscription(Handle, &id, &flowSlot) == 0)
                {
                    return false;
                }
                sessionId = id;
                slot = flowSlot;
                return true;
            }
        }

        public override void RefreshProperties()
        {
            using (new Lock(m_lock))
            {
                if (Invalidated)
                {
                    return;
                }
                m_refreshPropertiesCount += 1u;
                if (Module1.dr_rxchannel_is_stale(Handle) == 1u)
                {
                    m_foundStaleCount += 1u;
                }
                m_name = ToString(Module1.dr_rxchannel_get_name(Handle));
                m_subscriptionDeviceName = ToString(Module1.dr_rxchannel_get_subscription_device(Handle));
                m_subscriptionChannelName = ToString(Module1.dr_rxchannel_get_subscription_channel(Handle));
            }
        }

        static string ToString(sbyte* chars)
        {
            return chars == null ? null : new string(chars);
        }

        public IntPtr GetHostDeviceHandle()
        {
            using (new Lock(m_lock))
            {
                return Invalidated ? IntPtr.Zero : new IntPtr(Module1.dr_rxchannel_get_device(Handle));
            }
        }

        /// <summary>Renames the channel to the request's string.</summary>
        protected void SetName(ApplyStringRequest request)
        {
            request.ProcessResponse(ApplyName(request.String));
        }

        /// <summary>Gives the channel back its default name.</summary>
        protected void RemoveName(BlankRequest request)
        {
            request.ProcessResponse(ApplyName(null));
        }

        Result ApplyName(string name)
        {
            using (new Lock(m_lock))
            {
                if (Invalidated)
                {
                    return Result.AUD_DR_ERR_INVALID_HANDLE;
                }
                using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
                {
                    return (Result)Module1.dr_rxchannel_set_name(Handle, name == null ? null : context.marshal_as(name));
                }
            }
        }

        /// <summary>Subscribes to a Dante channel; an empty channel name removes the subscription.</summary>
        internal Result Subscribe(DanteSubscription subscription)
        {
            using (new Lock(m_lock))
            {
                if (Invalidated)
                {
                    return Result.AUD_DR_ERR_INVALID_HANDLE;
                }
                using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
                {
                    return (Result)Module1.dr_rxchannel_subscribe(Handle,
                        subscription.DeviceName == null ? null : context.marshal_as(subscription.DeviceName),
                        subscription.ChannelName == null ? null : context.marshal_as(subscription.ChannelName));
                }
            }
        }

        internal Result Subscribe(ulong sessionId, ushort slot)
        {
            using (new Lock(m_lock))
            {
                return Invalidated ? Result.AUD_DR_ERR_INVALID_HANDLE : (Result)Module1.dr_rxchannel_subscribe_aes67(Handle, sessionId, slot);
            }
        }

        internal override bool Invalidated
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_id == IntPtr.Zero; }
        }

        internal override ushort DanteId
        {
            get { using (new Lock(m_lock)) return Invalidated ? (ushort)0 : Module1.dr_rxchannel_get_id(Handle); }
        }

        internal override bool IsStale
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { using (new Lock(m_lock)) return !Invalidated && Module1.dr_rxchannel_is_stale(Handle) == 1u; }
        }

        public override void MarkChannelAsStale()
        {
            using (new Lock(m_lock))
            {
                if (!Invalidated)
                {
                    m_markedChannelStaleCount += 1u;
                    Module1.dr_rxchannel_mark_stale(Handle);
                }
            }
        }

        uint m_markedChannelStaleCount;
        uint m_refreshPropertiesCount;
        uint m_foundStaleCount;

        /// <summary>Times the channel was marked stale, refreshed, and found stale when refreshed.</summary>
        public uint MarkedStaleCount { get { return m_markedChannelStaleCount; } }

        public uint RefreshPropertiesCount { get { return m_refreshPropertiesCount; } }

        public uint FoundStaleCount { get { return m_foundStaleCount; } }

        public void ResetDiagnosticCounts()
        {
            m_foundStaleCount = 0u;
            m_refreshPropertiesCount = 0u;
            m_markedChannelStaleCount = 0u;
        }

        protected TraceSource TraceSource
        {
            get { return m_traceSource; }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                using (new Lock(m_lock))
                {
                    m_id = IntPtr.Zero;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
