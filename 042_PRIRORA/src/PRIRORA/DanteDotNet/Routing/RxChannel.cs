/*
 * Wraps a native RX channel handle and keeps one instance per handle in a static cache, so
 * repeated lookups such as DeviceRxChannels refreshes return the same object with its event
 * subscribers. RefreshProperties compares the refreshed subscription and name with the last values
 * seen and raises SubscriptionChanged or NameChanged on a change. Subscription checks match either
 * a TX channel, by device provisional name and channel name or label, or an AES67 flow, by SDP
 * session id and slot.
 */
using DanteFacade;
using DanteFacade.Browsing;
using DanteFacade.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace PRIRORA.DanteDotNet.Routing
{
    public sealed class RxChannel : DanteFacade.Routing.RxChannel
    {
        private RxChannel(nint channelHandle) : base(channelHandle, traceSource)
        {
            handle = channelHandle;
            // The constructor registers itself in the cache. GetOrBuild already holds this same
            // lock, and Monitor lets the same thread take it again.
            lock (instances)
                instances[channelHandle] = this;
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("RxChannel", SourceLevels.Information);
        /// <summary>
        /// Handle-to-instance cache shared by all RX channels. The constructor adds entries and
        /// only Dispose removes them.
        /// </summary>
        private static readonly Dictionary<nint, RxChannel> instances = new Dictionary<nint, RxChannel>();
        private readonly nint handle;
        private string lastSubscriptionName;

        public static RxChannel GetOrBuild(nint handle)
        {
            lock (instances)
                return instances.TryGetValue(handle, out RxChannel channel) ? channel : new RxChannel(handle);
        }

        public RoutingDevice HostDevice
        {
            get
            {
                IntPtr handle = GetHostDeviceHandle();
                return handle.ToInt64() == 0 ? null : DanteFacade.Routing.Device.GetByHandle(handle) as RoutingDevice;
            }
        }

        public override string DebugName
        {
            get
            {
                RoutingDevice hostDevice = HostDevice;
                return hostDevice is null ? "Disconnected RxChannel" : hostDevice.DebugName + ".RX." + Name;
            }
        }

        public override void RefreshProperties()
        {
            base.RefreshProperties();
            // lastSubscriptionName starts null, so the first refresh raises SubscriptionChanged
            // when the channel already has a subscription.
            string subscriptionName = SubscriptionName;
            if (lastSubscriptionName != subscriptionName)
            {
                lastSubscriptionName = subscriptionName;
                OnSubscriptionChanged();
            }
            string name = Name;
            if (lastName != name)
            {
                lastName = name;
                NameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private string lastName;

        /// <summary>
        /// Raised when a refresh finds the channel's name changed (the first refresh after
        /// construction too, if the channel has a name).
        /// </summary>
        public event EventHandler NameChanged;

        public bool RequestSetName(ApplyStringRequest request)
        {

            // Returns false and does nothing when the channel has no host; otherwise it hands the
            // request and SetName to the host's DisconnectPath and returns true.
            if (HostDevice != null)
            {
                HostDevice.DisconnectPath(request, SetName);
                return true;
            }

            return false;
        }

        public bool RequestRemoveName(BlankRequest request)
        {
            if (HostDevice != null)
            {
                HostDevice.DisconnectPath(request, RemoveName);
                return true;
            }

            return false;
        }

        public void GetSubscriptionData(out string subscriptionDeviceName, out string subscriptionChannelName)
        {
            subscriptionDeviceName = SubscriptionDeviceName;
            // A device name of "." is replaced by the host device's provisional name, or by null
            // when there is no host.
            if (subscriptionDeviceName == ".")
                subscriptionDeviceName = HostDevice?.Names.ProvisionalName;

            subscriptionChannelName = SubscriptionChannelName;
        }

        public bool IsSubscribedTo(TxChannel txChannel)
        {
            GetSubscriptionData(out string subscriptionDeviceName, out string subscriptionChannelName);

            if (String.IsNullOrEmpty(subscriptionDeviceName))
                return false;

            // Device names must match exactly, using ordinal comparison. A TX channel without a
            // host yields a null name and fails here.
            if (!string.Equals(txChannel.HostDevice?.Names.ProvisionalName, subscriptionDeviceName, StringComparison.Ordinal))
                return false;

            // Example: a subscription to "Mic1" on device "Stage" matches a TX channel named "Ch1"
            // on "Stage" only if one of its labels is exactly "Mic1". Case matters.
            if (!string.Equals(txChannel.Name, subscriptionChannelName, StringComparison.Ordinal))
            {
                var txChannelLabels = txChannel.Labels;
                if (txChannelLabels.Count == 0)
                    return false;

                if (!txChannelLabels.Values.Any(label => String.Equals(label, subscriptionChannelName, StringComparison.Ordinal)))
                    return false;
            }

            return true;
        }

        public bool IsSubscribedTo(string sdpGuid, int slot)
        {
            ulong sessionId = 0;
            ushort flowSlot = 0;

            if (!GetAes67FlowSubscriptionData(ref sessionId, ref flowSlot))
                return false;

            // The SDP is looked up by GUID among the currently valid descriptors. Both its session
            // id and the given slot must equal the channel's flow data.
            Sdp sdp = Sdp.GetAllValidSdpDescriptors().FirstOrDefault(descriptor => descriptor.Guid == sdpGuid);
            if (sdp is null)
                return false;

            return sdp.Session.Id == sessionId && slot == flowSlot;
        }

        public event EventHandler SubscriptionChanged;

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Handlers are dropped and the cache entry removed before base disposal. The
                    // finally block runs base disposal even if this part throws.
                    SubscriptionChanged = null;
                    lock (instances)
                        instances.Remove(handle);
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        public override string ToString()
        {
            return DebugName;
        }

        public override string ToVerboseString()
        {
            StringBuilder result = new StringBuilder()
                .Append(ToString())
                .Append(" [")
                .Append(Formats)
                .Append("]");

            if (MuteStatus)
                result.Append("[muted]");

            string subscriptionName = SubscriptionName;
            // Output looks like "name [formats][muted] [subscription: X, latency: Y]", with the
            // muted and subscription parts only when they apply.
            if (subscriptionName != null)
                result.Append(" [subscription: ").Append(subscriptionName).Append(", latency: ").Append(SubscriptionLatency).Append("]");

            return result.ToString();
        }

        private void OnSubscriptionChanged()
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "OnSubscriptionChanged " + DebugName + ", SubscriptionName: " + (string.IsNullOrEmpty(SubscriptionName) ? "<No subscription>" : SubscriptionName));

            SubscriptionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
