/*
 * Wraps a native TX channel handle with a per-handle instance cache: GetOrBuild returns the cached
 * object or creates and registers one, Get only looks up, and Dispose removes the entry. It
 * resolves the host RoutingDevice from the native host handle and forwards label changes through
 * the host's DisconnectPath. It also formats debug text that includes enable, mute and label
 * state.
 */
using DanteFacade;
using DanteFacade.Routing;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace PRIRORA.DanteDotNet.Routing
{
    public sealed class TxChannel : DanteFacade.Routing.TxChannel
    {
        private TxChannel(nint channelHandle) : base(channelHandle, traceSource)
        {
            handle = channelHandle;
            // Registration happens in the constructor, under the instances lock that GetOrBuild
            // already holds on this thread.
            lock (instances)
                instances[channelHandle] = this;
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("TxChannel", SourceLevels.Information);
        private static readonly Dictionary<nint, TxChannel> instances = new Dictionary<nint, TxChannel>();
        private readonly nint handle;

        public static TxChannel GetOrBuild(nint handle)
        {
            lock (instances)
                return instances.TryGetValue(handle, out TxChannel channel) ? channel : new TxChannel(handle);
        }

        /// <summary>
        /// Unlike GetOrBuild, returns null for an unknown handle instead of creating a channel.
        /// </summary>
        public static TxChannel Get(nint handle)
        {
            lock (instances)
            {
                instances.TryGetValue(handle, out TxChannel channel);
                return channel;
            }
        }

        public RoutingDevice HostDevice
        {
            get
            {
                IntPtr handle = GetHostDeviceHandle();
                // A zero host handle, or a host that is not a RoutingDevice, gives null, which
                // DebugName shows as a disconnected channel.
                return handle.ToInt64() == 0 ? null : DanteFacade.Routing.Device.GetByHandle(handle) as RoutingDevice;
            }
        }

        public override string DebugName
        {
            get
            {
                RoutingDevice hostDevice = HostDevice;
                return hostDevice is null ? "Disconnected TxChannel" : hostDevice.DebugName + ".TX." + Name;
            }
        }

        public bool RequestSetLabel(ApplyStringRequest request)
        {
            // Returns false without a host; otherwise it hands the request and SetLabel to the
            // host's DisconnectPath and returns true.
            if (HostDevice != null)
            {
                HostDevice.DisconnectPath(request, SetLabel);
                return true;
            }

            return false;
        }

        public bool RequestRemoveLabel(BlankRequest request)
        {
            if (HostDevice != null)
            {
                HostDevice.DisconnectPath(request, RemoveLabel);
                return true;
            }

            return false;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Removed from the cache before base disposal, so a later GetOrBuild for the
                    // same handle builds a new instance.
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
                .Append(" [").Append(Formats).Append("]");

            if (!IsEnabled)
                result.Append("[disabled]");

            if (MuteStatus)
                result.Append("[muted]");

            // m_labels is read under its own lock. Each label prints as {key: value}, for example
            // [Labels: {0: Mic1}].
            lock (m_labels)
            {
                if (m_labels.Count > 0)
                {
                    result.Append("[Labels: ");
                    foreach (KeyValuePair<int, string> label in m_labels)
                        result.Append("{").Append(label.Key).Append(": ").Append(label.Value).Append("}");

                    result.Append("]");
                }
            }

            return result.ToString();
        }
    }
}
