/*
 * Wraps one Dante receive channel so the routing engine can treat it as an audio destination. It
 * has an index, a fixed route name and a fixed routing point. Two wrappers are equal, hash alike
 * and match with == only when they hold the same channel instance and report the same Index.
 */
using System;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteRouting;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine.IO;

namespace DraneNo.IODevice.Routing
{
    internal sealed class AddinHelperPaneEditor : IDanteAudioDest, IRoutable, IIndexed<int>, IEquatable<AddinHelperPaneEditor>
    {
        /// <summary>
        /// Stores the channel as given, and every other member reads from it, so the wrapper keeps
        /// no other state.
        /// </summary>
        public AddinHelperPaneEditor(RxChannel valuesDisposed)
        {
            this.fontLengthAndcurrentPath = valuesDisposed;
        }

        public RxChannel RxChannel
        {
            get
            {
                return this.fontLengthAndcurrentPath;
            }
        }

        public int Index
        {
            get
            {
                // Read from the wrapped channel on every call rather than cached at construction.
                return ((DanteFacade.Routing.Channel)this.RxChannel).Index;
            }
        }

        public string RouteName
        {
            get
            {
                return "Input";
            }
        }

        public RoutingPoint RoutingPoint
        {
            get
            {
                return (RoutingPoint)1;
            }
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as AddinHelperPaneEditor);
        }

        public override int GetHashCode()
        {
            // Multiplication binds before XOR, so a channel hash of 2 and an index of 3 give (2 *
            // 397) ^ 3 = 794 ^ 3 = 793.
            return this.RxChannel.GetHashCode() * 397 ^ this.Index.GetHashCode();
        }

        public bool Equals(AddinHelperPaneEditor other)
        {
            if ((object)other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Channels are compared by reference, not by the channel's own Equals, so wrappers
            // around two distinct channel objects never compare equal.
            if (ReferenceEquals(this.RxChannel, other.RxChannel))
            {
                return this.Index.Equals(other.Index);
            }
            return false;
        }

        public static bool operator ==(AddinHelperPaneEditor valuesDisposed, AddinHelperPaneEditor currentPath)
        {
            // A null left operand is handled here because calling Equals on it would throw; two
            // nulls compare equal.
            if ((object)valuesDisposed == null)
            {
                return (object)currentPath == null;
            }
            return valuesDisposed.Equals(currentPath);
        }

        public static bool operator !=(AddinHelperPaneEditor valuesDisposed, AddinHelperPaneEditor currentPath)
        {
            return !(valuesDisposed == currentPath);
        }

        public override string ToString()
        {
            return ((DanteFacade.Routing.Channel)this.RxChannel).DebugName;
        }

        private readonly RxChannel fontLengthAndcurrentPath;
    }
}
