/*
 * Wraps one Dante transmit channel so the routing engine can treat it as an audio source. It has
 * an index, the fixed route name "Output" and a fixed routing point. Equality, hashing and == all
 * depend on holding the very same channel instance plus an equal Index, so a wrapper can serve as
 * a dictionary or set key.
 */
using System;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteRouting;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.IO;

namespace DraneNo.IODevice.Routing
{
    internal sealed class AddinQueuePaneEditor : IDanteAudioSource, IRoutable, IIndexed<int>, IEquatable<AddinQueuePaneEditor>
    {
        public AddinQueuePaneEditor(TxChannel valuesDisposed)
        {
            // Keeps the transmit channel exactly as passed; the wrapper adds no state beyond this
            // reference.
            this.reasonPositionAndcurrentPath = valuesDisposed;
        }

        public TxChannel TxChannel
        {
            get
            {
                return this.reasonPositionAndcurrentPath;
            }
        }

        public int Index
        {
            get
            {
                // Looked up through the channel on each access, so the wrapper never stores its
                // own copy of the index.
                return ((DanteFacade.Routing.Channel)this.TxChannel).Index;
            }
        }

        public string RouteName
        {
            get
            {
                return "Output";
            }
        }

        public RoutingPoint RoutingPoint
        {
            get
            {
                return (RoutingPoint)12;
            }
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as AddinQueuePaneEditor);
        }

        public override int GetHashCode()
        {
            // Operator precedence groups this as (hash * 397) ^ index; with hash 5 and index 1
            // that is 1985 ^ 1 = 1984.
            return this.TxChannel.GetHashCode() * 397 ^ this.Index.GetHashCode();
        }

        public bool Equals(AddinQueuePaneEditor other)
        {
            if ((object)other == null)
            {
                return false;
            }
            // A shortcut for comparing a wrapper with itself; other pairs fall through to the
            // channel-and-index test.
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Reference identity of the channels is required, so two wrappers built from different
            // channel objects are unequal.
            if (ReferenceEquals(this.TxChannel, other.TxChannel))
            {
                return this.Index.Equals(other.Index);
            }
            return false;
        }

        public static bool operator ==(AddinQueuePaneEditor valuesDisposed, AddinQueuePaneEditor currentPath)
        {
            if ((object)valuesDisposed == null)
            {
                return (object)currentPath == null;
            }
            return valuesDisposed.Equals(currentPath);
        }

        public static bool operator !=(AddinQueuePaneEditor valuesDisposed, AddinQueuePaneEditor currentPath)
        {
            // Defined through == so that both operators always give opposite answers, including
            // when either side is null.
            return !(valuesDisposed == currentPath);
        }

        public override string ToString()
        {
            return ((DanteFacade.Routing.Channel)this.TxChannel).DebugName;
        }

        private readonly TxChannel reasonPositionAndcurrentPath;
    }
}
