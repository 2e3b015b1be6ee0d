using System;
using System.Collections.Generic;
using System.Diagnostics;
using DanteFacade.Browsing;

namespace DanteFacade.Routing
{
    /// <summary>
    /// The routing device's requests to the native device: channels, capabilities, component
    /// updates, pings, renames and subscriptions. Each is answered with the native result as soon
    /// as the native call returns.
    /// </summary>
    public abstract partial class Device
    {
        /// <summary>Handles of the device's transmit channels; null while the device is closed.</summary>
        protected unsafe IntPtr[] GetTxChannels()
        {
            lock (m_dapiResourceIdLock)
            {
                dr_device* device = (dr_device*)m_dapiResourceId.ToPointer();
                if (device == null)
                {
                    return null;
                }
                ushort count = CInterop.dr_dapi.dr_dapi.dr_device_num_txchannels((CInterop.dr_dapi.dr_dapi.dr_device*)device);
                List<IntPtr> handles = new List<IntPtr>(count);
                for (ushort i = 0; i < count; ++i)
                {
                    dr_txchannel* channel = Module1.dr_device_txchannel_at_index(device, i);
                    if (channel != null)
                    {
                        handles.Add(new IntPtr(channel));
                    }
                }
                return handles.ToArray();
            }
        }

        /// <summary>Handles of the device's receive channels; null while the device is closed.</summary>
        protected unsafe IntPtr[] GetRxChannels()
        {
            lock (m_dapiResourceIdLock)
            {
                dr_device* device = (dr_device*)m_dapiResourceId.ToPointer();
                if (device == null)
                {
                    return null;
                }
                ushort count = CInterop.dr_dapi.dr_dapi.dr_device_num_rxchannels((CInterop.dr_dapi.dr_dapi.dr_device*)device);
                List<IntPtr> handles = new List<IntPtr>(count);
                for (ushort i = 0; i < count; ++i)
                {
                    dr_rxchannel* channel = Module1.dr_device_rxchannel_at_index(device, i);
                    if (channel != null)
                    {
                        handles.Add(new IntPtr(channel));
                    }
                }
                return handles.ToArray();
            }
        }

        /// <summary>Asks the device what it can do; success establishes its capabilities.</summary>
        protected unsafe void QueryCapabilities(QueryCapabilitiesRequest request)
        {
            uint result = WithDevice(device => Module1.dr_device_query_capabilities((dr_device*)device.ToPointer()));
            HandleQueryCapabilitiesResult(Answer(request, result));
        }

        /// <summary>Fetches the component afresh from the device; it is then no longer stale.</summary>
        protected unsafe void UpdateStaleComponent(ValueRequest<DeviceComponentId> request)
        {
            DeviceComponentId componentId = request.Value;
            uint result = WithDevice(device => Module1.dr_device_update_component((dr_device*)device.ToPointer(), (int)componentId));
            if (result == 0)
            {
                m_updateComponentCount[(int)componentId]++;
                m_componentUpdatedCount[(int)componentId]++;
            }
            Answer(request, result);
        }

        protected unsafe void Ping(PingRequest request)
        {
            Answer(request, WithDevice(device => Module1.dr_device_ping((dr_device*)device.ToPointer())));
        }

        /// <summary>Gives the device a new name; the routing handle follows it.</summary>
        protected unsafe void RenameRemote(RenameRemoteRequest request)
        {
            string previousName = m_names.Name;
            uint result;
            using (msclr.interop.marshal_context context = new msclr.interop.marshal_context())
            {
                IntPtr name = new IntPtr(context.marshal_as(request.Name ?? string.Empty));
                result = WithDevice(device => Module1.dr_device_rename((dr_device*)device.ToPointer(), (sbyte*)name.ToPointer()));
            }
            if (result == 0)
            {
                m_names = new Location.DeviceNameSet(m_dapiResourceId, request.Name);
                HandleRenamed(previousName);
            }
            Answer(request, result);
        }

        /// <summary>Traces the subscription of each receive channel.</summary>
        protected void TraceRxFlows()
        {
            IntPtr[] channels = GetRxChannels();
            if (channels == null)
            {
                TraceEvent(TraceEventType.Information, 0, string.Format("TraceRxFlows {0}: device is closed.", DebugName));
                return;
            }
            foreach (IntPtr channel in channels)
            {
                TraceEvent(TraceEventType.Information, 0, string.Format("TraceRxFlows {0}: {1}", DebugName, DescribeRxChannel(channel)));
            }
        }

        private static unsafe string DescribeRxChannel(IntPtr handle)
        {
            dr_rxchannel* channel = (dr_rxchannel*)handle.ToPointer();
            sbyte* name = Module1.dr_rxchannel_get_name(channel);
            sbyte* txChannel = Module1.dr_rxchannel_get_subscription_channel(channel);
            sbyte* txDevice = Module1.dr_rxchannel_get_subscription_device(channel);
            return string.Format("{0} <- {1}@{2} ({3})", name == null ? "?" : new string(name), txChannel == null ? "" : new string(txChannel),
                txDevice == null ? "" : new string(txDevice), (RxStatus)Module1.dr_rxchannel_get_status(channel));
        }

        /// <summary>Sets the Dante subscriptions of the batch; the first failure is the answer.</summary>
        protected void BatchDanteSubscribe(BatchDanteSubscriptionRequest request)
        {
            Result result = Result.AUD_SUCCESS;
            foreach (KeyValuePair<RxChannel, DanteSubscription> pair in request.Subscriptions)
            {
                Result channelResult = pair.Key.Subscribe(pair.Value ?? DanteSubscription.Blank);
                if (channelResult != Result.AUD_SUCCESS && result == Result.AUD_SUCCESS)
                {
                    result = channelResult;
                }
            }
            request.ProcessResponse(result);
        }

        /// <summary>Subscribes the channel to a slot of the AES67 session that the SDP describes.</summary>
        protected void AesSubscribe(Aes67SubscriptionRequest request)
        {
            Sdp sdp = Sdp.Get(request.Subscription.SdpGuid);
            Result result = sdp == null ? Result.AUD_ERR_NOTFOUND : request.RxChannel.Subscribe(sdp.Session.Id, request.Subscription.Slot);
            request.ProcessResponse(result);
        }

        private unsafe uint WithDevice(Func<IntPtr, uint> call)
        {
            lock (m_dapiResourceIdLock)
            {
                return m_dapiResourceId == IntPtr.Zero ? (uint)Result.AUD_DR_ERR_INVALID_HANDLE : call(m_dapiResourceId);
            }
        }

        private static T Answer<T>(T request, uint result) where T : Request
        {
            request.ProcessResponse((Result)result);
            return request;
        }
    }
}
