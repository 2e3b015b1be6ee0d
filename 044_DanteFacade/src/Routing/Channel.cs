using System;
using System.Runtime.InteropServices;

namespace DanteFacade.Routing
{
    /// Abstract base class for unicast and multicast channel classes. */
    public abstract class Channel
    {
        //==============================================================================
        /// Returns the index associated with this channel.  When related channels are
        /// found (e.g. rx and tx channels), they are given the same index.  For example,
        /// a channel called \c abc with index \c 99 is associated with another
        /// channel called \c abc_1 with the same index.
        public int Index
        {
            // The index is shared by related channels, such as an rx and a tx channel with the
            // same base name. It is not unique per channel.
            get
            {
                return m_index;
            }
            set
            {
                // The setter accepts any value, so keeping related channels on the same index is
                // up to the caller.
                m_index = value;
            }
        }
        
        /// Returns the read-only name of this channel.
        public abstract string Name { get; }

        /// Returns the formats associated with this channel as a bit field.  Each
        /// bit represents a support format with mapped to #ChannelFormats
        public abstract System.ValueType Formats { get; }

        /// Returns whether the device said the channel is mute, or not.
        public abstract bool MuteStatus
        {
            // Marshalled as a single byte to match the native boolean.
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        /// Invalidate all properties.  This will cause the Channel to refresh all properties
        /// in subsequent calls.  This will be called automatically when ChannelListHasChanged()
        /// is called.
        public abstract void RefreshProperties();

        
        /// Unique device name associated with this channel.  This property then has
        /// nothing to do with the channel name (no string distinguishing between channel
        /// types such as unicast, multicast, etc.).  Intended only for unique identification
        /// in debugging or trace output.
        public abstract string DebugName { get; }

        //==============================================================================
        /// Returns a channel summary, including its names, aliases and formats.
        public abstract string ToVerboseString();


        //==============================================================================
        /// Whether this channel has been invalidated or not.  When channel lists change,
        /// all existing channels are invalidated, and a new set of channel objects is
        /// created.
        internal abstract bool Invalidated
        {
            // Once invalidated, a channel object is replaced rather than updated, so references to
            // old channels should be dropped.
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        /// Returns the Dante ID associated with this channel (as opposed to the generic
        /// channel index number for this library; see #Index).
        internal abstract ushort DanteId
        {
            // This is the device-side identifier, which is separate from Index.
            get;
        }

        /// <summary>
        /// Stale is a separate state from invalidated, set through MarkChannelAsStale.
        /// </summary>
        internal abstract bool IsStale
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        /// <summary>
        /// Flags the channel as stale so that IsStale reports true.
        /// </summary>
        public abstract void MarkChannelAsStale();


        //==============================================================================
        private int m_index;

    }
}
