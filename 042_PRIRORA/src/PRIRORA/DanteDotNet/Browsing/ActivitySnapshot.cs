/*
 * Holds one set of browsing activity counters (network changes, node additions, modifications and
 * removals, and socket changes), stamped with the local time it was created. Counts can only be
 * set from inside the assembly. Outside code reads them, takes the difference of two snapshots
 * with Subtract, and tests AnyActivity to see whether anything changed in between. Equality
 * compares the five counters and ignores the timestamp.
 */
using System;

namespace PRIRORA.DanteDotNet.Browsing
{
    public class ActivitySnapshot : IEquatable<ActivitySnapshot>
    {
        /// <summary>
        /// Local clock time, set once at construction and carried over unchanged by the copy
        /// constructor.
        /// </summary>
        private readonly DateTime _timestamp;

        private uint _networkChangeCount;
        private uint _nodeAdditionCount;
        private uint _nodeModificationCount;
        private uint _nodeRemovalCount;
        private uint _socketsChangeCount;

        public ActivitySnapshot()
        {
            _timestamp = DateTime.Now;
        }

        /// <summary>
        /// Copies the timestamp as well as every counter, so the copy compares equal and reports
        /// the same time.
        /// </summary>
        public ActivitySnapshot(ActivitySnapshot other)
        {
            _timestamp = other.Timestamp;
            NetworkChangeCount = other.NetworkChangeCount;
            NodeAdditionCount = other.NodeAdditionCount;
            NodeModificationCount = other.NodeModificationCount;
            NodeRemovalCount = other.NodeRemovalCount;
            SocketsChangeCount = other.SocketsChangeCount;
        }

        public DateTime Timestamp => _timestamp;

        public uint NetworkChangeCount
        {
            get => _networkChangeCount;
            internal set => _networkChangeCount = value;
        }

        public uint NodeAdditionCount
        {
            get => _nodeAdditionCount;
            internal set => _nodeAdditionCount = value;
        }

        public uint NodeModificationCount
        {
            get => _nodeModificationCount;
            internal set => _nodeModificationCount = value;
        }

        public uint NodeRemovalCount
        {
            get => _nodeRemovalCount;
            internal set => _nodeRemovalCount = value;
        }

        /// <summary>
        /// Sum of the three node counters; for example, 2 additions, 1 modification and 0 removals
        /// give 3.
        /// </summary>
        public uint NodeChangeCount => NodeAdditionCount + NodeModificationCount + NodeRemovalCount;

        public uint SocketsChangeCount
        {
            get => _socketsChangeCount;
            internal set => _socketsChangeCount = value;
        }

        public bool AnyActivity => NetworkChangeCount > 0 || NodeChangeCount > 0 || SocketsChangeCount > 0;

        /// <summary>
        /// Field-by-field difference of this minus other; for example, 10 node additions here and 4
        /// in other give 6. The result's Timestamp is the time of this call, not taken from either
        /// operand.
        /// </summary>
        public ActivitySnapshot Subtract(ActivitySnapshot other)
        {
            return new ActivitySnapshot
            {
                NetworkChangeCount = NetworkChangeCount - other.NetworkChangeCount,
                NodeAdditionCount = NodeAdditionCount - other.NodeAdditionCount,
                NodeModificationCount = NodeModificationCount - other.NodeModificationCount,
                NodeRemovalCount = NodeRemovalCount - other.NodeRemovalCount,
                SocketsChangeCount = SocketsChangeCount - other.SocketsChangeCount
            };
        }

        #region IEquatable<ActivitySnapshot> Implementation

        public bool Equals(ActivitySnapshot other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Timestamp is left out, so two snapshots taken at different times with equal counts
            // are equal.
            return 
                NetworkChangeCount == other.NetworkChangeCount &&
                NodeAdditionCount == other.NodeAdditionCount &&
                NodeModificationCount == other.NodeModificationCount &&
                NodeRemovalCount == other.NodeRemovalCount &&
                SocketsChangeCount == other.SocketsChangeCount;
        }

        #endregion IEquatable<ActivitySnapshot> Implementation
    }
}
