/*
 * Keeps a thread-safe map of one device's channels, keyed by a zero-based index, for a subclass
 * that turns native handles into channel objects. RefreshChannels pulls handles from the
 * constructor's delegate, builds the map, refreshes each channel and may raise
 * HasObtainedChannelsChanged. ClearChannels disposes and empties the map and clears the flag.
 * Lookups, enumeration, refresh, clear and string output all take syncRoot, and the event is
 * raised only after that lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DanteDotNet.Routing
{
    public abstract class DeviceChannels<TChannel> where TChannel : DanteFacade.Routing.Channel
    {
        private readonly Func<nint[]> getChannelHandles;
        /// <summary>
        /// Set once a refresh finds every channel named, or no channels at all; cleared by
        /// ClearChannels. Each flip raises HasObtainedChannelsChanged.
        /// </summary>
        private bool hasObtainedChannels;

        protected DeviceChannels(Func<nint[]> getChannelHandles)
        {
            this.getChannelHandles = getChannelHandles;
        }

        public abstract string Description { get; }

        protected abstract TChannel GetChannelByHandle(nint channelHandle);

        public bool HasObtainedChannels
        {
            get => hasObtainedChannels;
            private set => hasObtainedChannels = value;
        }

        public event EventHandler HasObtainedChannelsChanged;

        private readonly object syncRoot = new object();
        /// <summary>
        /// Keyed by each channel's Index, which RefreshChannels assigns. A refresh replaces the
        /// whole dictionary, so readers must hold syncRoot.
        /// </summary>
        private Dictionary<int, TChannel> channels = new Dictionary<int, TChannel>();

        private void OnHasObtainedChannelsChanged()
        {
            HasObtainedChannelsChanged?.Invoke(this, EventArgs.Empty);
        }

        public TChannel[] AllChannels
        {
            get
            {
                lock (syncRoot)
                    return channels.Values.ToArray();
            }
        }

        public TChannel GetChannelByName(string name)
        {
            lock (syncRoot)
                return channels.Values.FirstOrDefault(channel => channel.Name == name);
        }

        /// <summary>
        /// Looks up by the Index key set in RefreshChannels and returns null when no channel has
        /// that index.
        /// </summary>
        public TChannel GetChannelByIndex(uint index)
        {
            lock (syncRoot)
                return channels.TryGetValue((int)index, out TChannel channel) ? channel : default;
        }

        protected TChannel GetChannel(Func<TChannel, bool> predicate)
        {
            lock (syncRoot)
                return channels.Values.FirstOrDefault(predicate);
        }

        /// <summary>
        /// The callback runs while syncRoot is held, so a refresh or clear on another thread waits
        /// until every callback has finished.
        /// </summary>
        protected void ForAllChannels(Action<TChannel> callback)
        {
            lock (syncRoot)
            {
                foreach (TChannel channel in channels.Values)
                    callback(channel);
            }
        }

        internal void RefreshChannels()
        {
            bool allChannelsNamed;
            lock (syncRoot)
            {
                nint[] channelHandles = getChannelHandles();
                // A null handle array empties the map but leaves HasObtainedChannels and its event
                // untouched.
                if (channelHandles is null)
                {
                    channels = new Dictionary<int, TChannel>();
                    return;
                }

                // Handles that yield no channel are dropped before numbering, so indices stay
                // contiguous. For example, handles [a, b, c] where b gives null map a to 0 and c
                // to 1.
                channels = channelHandles
                    .Select(GetChannelByHandle)
                    .Where(candidate => candidate != null)
                    .Select((candidate, index) =>
                    {
                        candidate.Index = index;
                        return candidate;
                    })
                    .ToDictionary(candidate => candidate.Index, candidate => candidate);

                foreach (TChannel channel in channels.Values.Where(item => item != null))
                    channel.RefreshProperties();

                // An empty channel list counts as fully named, so a device with no channels still
                // reaches HasObtainedChannels.
                allChannelsNamed = channels.Values.All(item => !string.IsNullOrEmpty(item.Name)) || channels.Count == 0;
            }

            // Checked outside the lock so that event handlers do not run while syncRoot is held.
            // The flag only goes from false to true here.
            if (!HasObtainedChannels && allChannelsNamed)
            {
                HasObtainedChannels = true;
                OnHasObtainedChannelsChanged();
            }
        }

        internal void ClearChannels()
        {
            lock (syncRoot)
            {
                // Channels that implement IDisposable are disposed before removal; the others are
                // just dropped.
                foreach (IDisposable disposable in channels.Values.OfType<IDisposable>())
                    disposable.Dispose();
                channels.Clear();
            }

            if (HasObtainedChannels)
            {
                HasObtainedChannels = false;
                OnHasObtainedChannelsChanged();
            }
        }

        public override string ToString()
        {
            lock (syncRoot)
                return $"{Description} [count: {channels.Count}]";
        }

        public string ToVerboseString()
        {
            var result = new System.Text.StringBuilder();
            lock (syncRoot)
            {
                result.Append(Description).Append(" [").Append(channels.Count).AppendLine("]:");
                foreach (KeyValuePair<int, TChannel> entry in channels)
                {
                    result.Append(" ").Append(entry.Key).Append(": ").Append(entry.Value.ToVerboseString());
                    result.AppendLine();
                }
            }
            return result.ToString();
        }

    }
}
